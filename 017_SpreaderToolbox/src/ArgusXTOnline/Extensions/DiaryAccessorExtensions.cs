using System;
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using SpreaderToolbox.ArgusXTOnline.Common;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.Intern.ArgusXt;

namespace SpreaderToolbox.ArgusXTOnline.Extensions;

/// <summary>
/// Extensions for using <see cref="IDiaryAccessor"/> with different error-handling.
/// </summary>
public static class DiaryAccessorExtensions
{
    /// <summary>
    /// Safe way of accessing <see cref="IDiaryAccessor.ReadXtDataFromDiary()"/>.
    /// </summary>
    /// <param name="diaryAccessor">The diary accessor to access the diary.</param>
    /// <returns>The tram lines currently stored. An empty array if access fails or no tram lines are calculated.</returns>
    public static SpreaderMonitoringValue[] ReadTramLinesSafe(this IDiaryAccessor diaryAccessor)
    {
        return Try.To(() =>
                      {
                          // A null result from the diary becomes an empty array, so callers never
                          // get null. ToArray runs inside the guarded call, so a lazily produced
                          // sequence is also enumerated there.
                          return diaryAccessor.ReadXtDataFromDiary()?.ToArray() ?? Array.Empty<SpreaderMonitoringValue>();
                      },
                      ex =>
                      {
                          /* Can't access diary - use empty list */
                          return Array.Empty<SpreaderMonitoringValue>();
                      });
    }

    /// <summary>
    /// Safe way of accessing <see cref="IDiaryAccessor.ReadSpreadQualityReferences()"/>.
    /// </summary>
    /// <param name="diaryAccessor">The diary accessor to access the diary.</param>
    /// <returns>The spread quality references stored. An empty array if access fails or no spread quality references are set.</returns>
    public static SpreadQualityReference[] ReadSpreadQualityReferencesSafe(this IDiaryAccessor diaryAccessor)
    {
        return Try.To(() =>
                      {
                          return diaryAccessor.ReadSpreadQualityReferences()?.ToArray() ?? Array.Empty<SpreadQualityReference>();
                      },
                      ex =>
                      {
                          return Array.Empty<SpreadQualityReference>();
                      });
    }

    /// <summary>
    /// Safe way of filtering <see cref="IDiaryAccessor.ReadSpreadQualityReferences()"/> for significant quality references.
    /// </summary>
    /// <param name="diaryAccessor">The diary accessor to access the diary.</param>
    /// <returns>The filtered spread quality references stored that pass <see cref="DistributionQualityExtensions.IsSufficientQuality(DistributionQuality)"/>. An empty array if access fails or no spread quality references are set.</returns>
    public static SpreadQualityReference[] ReadGoodSpreadQualityReferencesSafe(this IDiaryAccessor diaryAccessor)
    {
        // This builds on the safe read, so a failed read gives an empty array here too. The filter
        // keeps only Good and Excelent references.
        return diaryAccessor.ReadSpreadQualityReferencesSafe()
                            .Where(r => r.distributionQuality.IsSufficientQuality())
                            .ToArray();
    }

    /// <summary>
    /// Safe way of accessing <see cref="IDiaryAccessor.GetXtState()"/>.
    /// </summary>
    /// <param name="diaryAccessor">The diary accessor to access the diary.</param>
    /// <returns>The state of ArgusXT online currently stored. <c>null</c> if access fails.</returns>
    public static ArgusXTOnlineState? GetXtStateSafe(this IDiaryAccessor diaryAccessor)
    {
        return Try.To(diaryAccessor.GetXtState,
                      ex =>
                      {
                          return null;
                      });
    }

    /// <summary>
    /// This is a read-modify-write: it loads the stored state, changes only the PT1 width and
    /// angle, and stores the whole state back. If the read fails or nothing is stored, a fresh
    /// state is used, so every other field is stored with its default value.
    /// </summary>
    public static bool TryStorePT1Value(this IDiaryAccessor diaryAccessor, MonitoringVector<Normalized> value)
    {
        var state = diaryAccessor.GetXtStateSafe() ?? new ArgusXTOnlineState();
        (state.PT1ValueWidth, state.PT1ValueAngle) = value;
        return diaryAccessor.TryStoreXtState(state);
    }

    /// <summary>
    /// This follows the same read-modify-write pattern as TryStorePT1Value. Only LastAnomalyAt
    /// changes, and a failed read stores defaults for all other fields.
    /// </summary>
    public static bool TryStoreLastAnomalyAt(this IDiaryAccessor diaryAccessor, DateTimeOffset at)
    {
        var state = diaryAccessor.GetXtStateSafe() ?? new ArgusXTOnlineState();
        state.LastAnomalyAt = at;
        return diaryAccessor.TryStoreXtState(state);
    }

    /// <summary>
    /// The fallback returns false, so a failed store is reported as a result and not thrown to the
    /// caller.
    /// </summary>
    public static bool TryStoreXtState(this IDiaryAccessor diaryAccessor, ArgusXTOnlineState state)
    {
        return Try.To(() =>
                      {
                          diaryAccessor.StoreXtState(state);
                          return true;
                      },
                      ex =>
                      {
                          return false;
                      });
    }
}
