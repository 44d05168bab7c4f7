/*
 * Consumes samples as a sink and emits timeout events as a receiver, exposing the current
 * TimeoutState.
 */
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;
using SpreaderToolbox.ArgusXTOnline.Dataflow;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Services
{
    public interface ITimeoutService : ISink<SampleEventArgs>, IReceiver<TimeoutEventArgs>
    {
        TimeoutState State { get; }
    }
}
