/*
 * One spreader monitoring sample with start, stop and mean timestamps plus four measured values.
 * All three timestamps are converted through ESDateTimeConverter instead of the default JSON date
 * handling.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

public class SpreaderMonitoringValue
{
    [JsonConverter(typeof(ESDateTimeConverter))]
    public DateTime? startedAt { get; set; }

    [JsonConverter(typeof(ESDateTimeConverter))]
    public DateTime? stoppedAt { get; set; }
    
    [JsonConverter(typeof(ESDateTimeConverter))]
    public DateTime? meanTimestamp { get; set; }

    public double? normalizedThrowingWidthSk { get; set; }
    public double? normalizedThrowingAngleSk { get; set; }
    public double? shutterPosition { get; set; }
    public double? discSpeed { get; set; }
}
