using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;

namespace SpreaderToolbox.ArgusXTOnline.TramLineDetection.Services
{
    /// <summary>
    /// Emits a tram line when spreading ends.
    /// </summary>
    public interface ITramLineDetectionService : ITransform<MachineModeEventArgs, TramLineDetectedEventArgs>
    {
    }
}
