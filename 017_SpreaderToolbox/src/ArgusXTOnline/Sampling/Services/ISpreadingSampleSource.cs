using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;

namespace SpreaderToolbox.ArgusXTOnline.Sampling.Services
{
    /// <summary>
    /// Turns incoming signals into spreading samples.
    /// </summary>
    public interface ISpreadingSampleSource : ITransform<SignalEventArgs, SampleEventArgs>
    {
    }
}
