/*
 * Stands in when no CAN driver is loaded: it reports no CAN FD, no hardware delay and never being
 * initialized. It never raises its events, and every operation except Dispose throws
 * NotImplementedException.
 */
namespace Zenvabex.Can
{
    using System;
    using System.Threading.Tasks;
    using API.Can;

    public sealed class DummyCanDriver : ICanDriver
    {
        public event EventHandler<CanMsgRecvEventArgs> CanMsgReceived;

        public event EventHandler<InitializedEventArgs> Deinitialized;

        public event EventHandler<InitializedEventArgs> Initialized;

        public bool IsCanFdSupported => false;

        /// <summary>
        /// Because this is always false, CanClient completes queued sends with false without
        /// calling SendMsg, and it ignores SetInterFrameDelay.
        /// </summary>
        public bool IsInitialized => false;

        public bool IsInterFrameDelaySupported => false;

        public Task DeinitAsync()
        {
            throw new NotImplementedException("Dummy driver: No Driver loaded!");
        }

        public void Dispose()
        {
            // do nothing
        }

        public void Init()
        {
            throw new NotImplementedException("Dummy driver: No Driver loaded!");
        }

        public void SendMsg(CanMessage msg)
        {
            throw new NotImplementedException("Dummy driver: No Driver loaded!");
        }

        public void SetInterFrameDelay(uint delayInMicroSec)
        {
            throw new NotImplementedException("Dummy driver: No Driver loaded!");
        }
    }
}
