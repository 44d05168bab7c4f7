// Stands in for the spreader's CAN controller (a device): the machine's bus is the gateway's link.
using System;
using System.Threading.Tasks;
using Zenvabex.API.Can;

namespace Plugin.BLE.Spreader
{
    /// <summary>
    /// What the machine sends goes out through the gateway; what the gateway takes from the link arrives in order, off
    /// the writer's thread, as a controller's receive interrupt would hand it on.
    /// </summary>
    internal sealed class GatewayCanDriver : Zenvabex.Can.ICanDriver
    {
        private Task received = Task.CompletedTask;

        public Action<CanMessage> Sent { get; set; }

        public event EventHandler<CanMsgRecvEventArgs> CanMsgReceived;
        public event EventHandler<InitializedEventArgs> Deinitialized;
        public event EventHandler<InitializedEventArgs> Initialized;

        public bool IsCanFdSupported => false;
        public bool IsInitialized { get; private set; }
        public bool IsInterFrameDelaySupported => false;

        public void Receive(CanMessage message)
        {
            lock (this) received = received.ContinueWith(_ => CanMsgReceived?.Invoke(this, new CanMsgRecvEventArgs(message)), TaskScheduler.Default);
        }

        public void SendMsg(CanMessage msg) => Sent?.Invoke(msg);

        public void Init()
        {
            IsInitialized = true;
            Initialized?.Invoke(this, new InitializedEventArgs());
        }

        public Task DeinitAsync()
        {
            IsInitialized = false;
            Deinitialized?.Invoke(this, new InitializedEventArgs());
            return Task.CompletedTask;
        }

        public void SetInterFrameDelay(uint delayInMicroSec)
        {
        }

        public void Dispose()
        {
        }
    }
}
