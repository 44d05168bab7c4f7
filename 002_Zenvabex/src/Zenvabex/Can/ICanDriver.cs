using Zenvabex.API.Can;
using System;

namespace Zenvabex.Can
{
    /// <summary>
    /// Interface for classes that handles the actual CAN hardware. Implemented by classes that communicates with device drivers or API.
    /// One example implementation of this operates REST API which talks to a CAN PC PlugIn that handle the driver and hardware. All classes involved
    /// in a CAN design gets a CanDriver injected in order to communicate to the Can network. The CanDriver injected to the classes might be a proxy instead
    /// of a plain CanDriver in which case it more or less nothing but return the CanDriver given to it when the proxy was created.
    /// </summary>
    public interface ICanDriver : ICanHardware, IDisposable
    {
        /// <summary>
        /// An event raised for each message read/received from CAN hardware.
        /// NOTE: Only and all messages received after the CanDriver has been fully created is notified.
        /// </summary>
        event EventHandler<CanMsgRecvEventArgs> CanMsgReceived;

        /// <summary>
        /// Event raised if CAN hardware has been successfully deinitialized
        /// </summary>
        event EventHandler<InitializedEventArgs> Deinitialized;

        /// <summary>
        /// Event raised if CAN hardware has been successfully initialized.
        /// </summary>
        event EventHandler<InitializedEventArgs> Initialized;

        /// <summary>
        /// Transmits a message on the CAN bus according to the ID, RTR flag and data in the provided message object.
        /// </summary>
        void SendMsg(CanMessage msg);

        /// <summary>
        /// Delay is in microseconds; 1000 means 1 millisecond between frames.
        /// </summary>
        void SetInterFrameDelay(uint delayInMicroSec);
    }
}
