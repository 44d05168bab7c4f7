using Zenvabex.API.Can;
using System;

namespace Zenvabex.Can
{
    /// <summary>
    /// Internal CAN client that also exposes the hardware (Init), the inter-frame delay and disposal.
    /// </summary>
    public interface ICanClientInternal : ICanClient, ICanHardware, IInterFrameDelayProvider, IDisposable
    {
        /// <summary>
        /// Raised per received message without going through the event buffer.
        /// </summary>
        event EventHandler<CanMsgRecvEventArgs> CanMsgReceivedUnbuffered;
    }
}
