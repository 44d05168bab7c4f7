using System.Collections.Immutable;
using System.Linq;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;
using SpreaderToolbox.ArgusXTOnline.Calculation;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.Drawing.Models;
using SpreaderToolbox.ArgusXTOnline.Extensions;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Services;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Services;
using SpreaderToolbox.DependencyServices.StateServiceInterface;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.Services;

/// <summary>
/// Service for aggregation reference data from differing sources into one <see cref="ReferenceAggregation"/>.
/// </summary>
public class ReferenceAggregationService : IReferenceAggregationService
{
    private readonly IDiaryAccessor _diaryAccessor;
    private readonly IMachineModeService _machineModeService;
    private readonly ITramLinePercentileService _percentileService;
    private readonly IPt1FilterService _pt1FilterService;
    private readonly IStatefulSampleRepository _sampleRepository;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReferenceAggregationService"/> class.
    /// </summary>
    /// <param name="diaryAccessor">A diary accessor to read the necessary data from.</param>
    /// <param name="machineModeService">The service to retrieve the machine mode from.</param>
    /// <param name="percentileService">The service to retrieve the percentile from.</param>
    /// <param name="pt1FilterService">The PT1 filter service to retrieve current samples from.</param>
    /// <param name="sampleRepository">The sample repository to retrieve samples from.</param>
    public ReferenceAggregationService(IDiaryAccessor diaryAccessor,
                                  IMachineModeService machineModeService,
                                  ITramLinePercentileService percentileService,
                                  IPt1FilterService pt1FilterService,
                                  IStatefulSampleRepository sampleRepository)
    {
        _diaryAccessor = diaryAccessor;
        _machineModeService = machineModeService;
        _percentileService = percentileService;
        _pt1FilterService = pt1FilterService;
        _sampleRepository = sampleRepository;
    }

    /// <summary>
    /// All three inputs trigger a full rebuild. The event payload is ignored, and every value is
    /// read from the services at call time.
    /// </summary>
    public ReferenceAggregationArgs Transform(TransientMachineModeEventArgs input)
    {
        return AggregateValues();
    }

    public ReferenceAggregationArgs Transform(MachineModeEventArgs input)
    {
        return AggregateValues();
    }

    public ReferenceAggregationArgs Transform(TramLinePercentileEventArgs input)
    {
        return AggregateValues();
    }

    private ReferenceAggregationArgs AggregateValues()
    {
        // This keeps only spreading samples and takes the first ten in the repository's
        // enumeration order. The result is empty if there are none. ToImmutableList snapshots the
        // samples, so later repository changes do not alter this aggregation.
        var lastSamples = _sampleRepository
                          .Where(s => s.Mode == MachineWorkingMode.SPREADING)
                          .Take(10)
                          .Select(s => new NormalizedThrowingVector(s.Sample).Value)
                          .ToImmutableList();
        // The diary reads use the safe variants, so failures arrive as empty arrays. All stored
        // references are passed, not only those that pass IsSufficientQuality.
        var referenceValues = new ReferenceAggregation(_percentileService.NormalizedPercentile.ToThrowingAngleEquivalent(), _diaryAccessor.ReadSpreadQualityReferencesSafe(), _diaryAccessor.ReadTramLinesSafe(), _machineModeService.Current, _pt1FilterService.CurrentValue, lastSamples);
        return new ReferenceAggregationArgs(referenceValues);
    }
}
