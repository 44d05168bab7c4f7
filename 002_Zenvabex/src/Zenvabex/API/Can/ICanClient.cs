using System;
using System.Threading.Tasks;

namespace Zenvabex.API.Can
{
    /// <summary>
    /// CAN client contract that raises receive and lifecycle events, sends frames asynchronously
    /// and inherits the inter-frame delay controls.
    /// </summary>
    public interface ICanClient : IInterFrameDelayProvider, IDisposable
    {
		/// <summary>
		/// Is raised when a can message is received. Means that IsInitialized is true. 
		/// </summary>
		event EventHandler<CanMsgRecvEventArgs> CanMsgReceived;

        /// <summary>
        /// Is raised only if you dispose the CanClient by calling the dispose function of the CanClient.
        /// </summary>
        event EventHandler<InitializedEventArgs> Deinitialized;

        /// <summary>
        /// Is raised when ICanClient is initialized. 
        /// </summary>
        event EventHandler<InitializedEventArgs> Initialized;

        /// <summary>
        /// Indicates if the driver is initialized.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Sends the given can message to the bus.
        /// </summary>
        /// <param name="msg">A can message.</param>
        Task<bool> SendMsgAsync(CanMessage msg);
    }
}
