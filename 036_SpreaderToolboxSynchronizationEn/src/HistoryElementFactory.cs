/*
 * Builds a new history element for a diary. It copies the diary's latest test entry, or a fresh
 * element seeded from the initial spread setting, then stamps it with the given origin, the
 * current time and new ids. The element and its spread setting both get new ObjectId strings and a
 * null revision, so the result is a new record rather than an edit of its source. The measurement
 * values are reset, so only the spread setting carries over.
 */
using System.Diagnostics.CodeAnalysis;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies;
using LiteDB;
using Microsoft.Extensions.Logging;
using ILoggerFactory = Microsoft.Extensions.Logging.ILoggerFactory;
using Force.DeepCloner;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Logging;

namespace SpreaderToolbox.Synchronization.Entities.Diaries;

public sealed class HistoryElementFactory : IHistoryElementFactory
{
    private readonly ILogger logger;

    public HistoryElementFactory(ILoggerFactory loggerFactory) => logger = loggerFactory.CreateLogger(this);

    [SuppressMessage(category: "ReSharper", checkId: "UseObjectOrCollectionInitializer",
        Justification = "Readability")]
    private static HistoryElement GetLastOrCreateHistoryElement(Diary diary)
    {
        // reuse the last history element, if there is one, otherwise create a complete new one
        var he = diary.mobileTestKitTests?.LastOrDefault() ?? CreateNewHistoryElement(diary);
        // The deep clone keeps the diary's stored element, and any initial spread setting it
        // references, untouched by the overwrites that Create makes.
        return he.DeepClone();
    }

    private static HistoryElement CreateNewHistoryElement(Diary diary) =>
        new() { SpreadSetting = diary.initialSpreadSetting };

    [SuppressMessage(category: "ReSharper", checkId: "UseObjectOrCollectionInitializer",
        Justification = "Readability")]
    [SuppressMessage(category: "ReSharper", checkId: "RedundantArgumentDefaultValue",
        Justification = "Readability")]
    public HistoryElement Create(Diary diary, string type)
    {
        // One timestamp is taken so that CreatedAt, createdAt and alteredAt all hold the same
        // value.
        var now = DateTime.Now;
        var he = GetLastOrCreateHistoryElement(diary);

        he.Origin = type;
        he.DiaryReference = diary.ToDbRef();
        he.CreatedAt = now;
        he.id = ObjectId.NewObjectId().ToString();
        he.revision = null;

        // Falls back first to a clone of the initial spread setting, then to an empty one, so the
        // element always leaves with a non-null spread setting and a normal spreading block.
        var sp = he.SpreadSetting ?? diary.initialSpreadSetting?.DeepClone() ?? new SpreadSetting();
        sp.createdAt = now;
        sp.alteredAt = now;
        sp.deleted = false;
        sp.deletedAt = null;
        sp.id = ObjectId.NewObjectId().ToString();
        sp.revision = null;
        var ns = sp.normalSpreading ?? new NormalSpreading();
        sp.normalSpreading = ns;
        he.SpreadSetting = sp;

        he.MobileTestkitValues = new List<MobileTestKitValues>();
        he.AnomalyValues = null;

        logger.LogDebug("created history element with id {id}", he.id);

        return he;
    }
}
