/*
 * Diary document stored under the collection name "diary" and extending GeneralHeader. It groups
 * one test session: machine profile, description, speed, material favourite, initial spread
 * setting and device identifiers. It also carries lists of test-kit results, calibration tests,
 * monitoring values and weather, together with a location and an ArgusXT online state.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MaterialDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

public class Diary: GeneralHeader
{
    public string? name { get; set; }
    public MachineProfile? machineProfile { get; set; }
    public string? testDescription { get; set; }
    public double? workingSpeed { get; set; }
    public double? spreadVolumne { get; set; }
    public Stofflabor.Common.UserDependencies.MaterialFavorite? materialFavorite { get; set; }
    /// <summary>
    /// This property is not nullable, so when no value is given it holds DateTime.MinValue rather
    /// than null.
    /// </summary>
    public DateTime lastUsage { get; set; }

    public SpreadSetting? initialSpreadSetting { get; set; }

    public string? guid { get; set; }
    public string? deviceId { get; set; }
    public List<HistoryElement>? mobileTestKitTests { get; set; }
    public List<CalibrationTest>? calibrationTest { get; set; }
    public List<SpreaderMonitoringValue>? spreaderMonitoringValues { get; set; }
    public Location? location { get; set; }
    public List<Weather>? weather { get; set; }
    public ArgusXTOnlineState? argusXtOnlineState { get; set; }
    public uint? bleSyncToken { get; set; }
    public ulong? diaryVersion { get; set; }

    
    public override string collection => "diary";
    /// <summary>
    /// It has no setter and no initializer, so it keeps its default of null.
    /// </summary>
    public override int? collectionId { get; }
}
