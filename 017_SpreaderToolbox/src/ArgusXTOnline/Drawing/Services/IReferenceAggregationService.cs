using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.Drawing.Models;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.Services;

/// <summary>
/// Gathers the values the reference circle shows whenever one of them may have changed.
/// </summary>
public interface IReferenceAggregationService :
    ITransform<TransientMachineModeEventArgs, ReferenceAggregationArgs>,
    ITransform<MachineModeEventArgs, ReferenceAggregationArgs>,
    ITransform<TramLinePercentileEventArgs, ReferenceAggregationArgs>
{
}
