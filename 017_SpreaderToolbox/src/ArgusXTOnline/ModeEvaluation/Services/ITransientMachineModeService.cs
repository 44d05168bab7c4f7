using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;

namespace SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Services
{
    /// <summary>
    /// Classifies each sample on its own into a working mode.
    /// </summary>
    public interface ITransientMachineModeService : ITransform<SampleEventArgs, TransientMachineModeEventArgs>
    {
    }
}
