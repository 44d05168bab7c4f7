/*
 * Stands between clients and a replaceable ICanDriver: every call goes to the current driver, and
 * the driver's three events are re-raised through the proxy's own events. Because subscribers
 * attach to the proxy, SetCanDriverToUse can swap the driver underneath while existing
 * subscriptions keep working.
 */
namespace Zenvabex.Can
{
    using System;
    using System.Threading.Tasks;
    using API.Can;

    public sealed class CanDriverProxy : ICanDriverProxy
    {
        private ICanDriver canDriver;

        public CanDriverProxy(ICanDriver canDriver)
        {
            // The driver passed here gets handlers attached, so its events are forwarded from the
            // start.
            this.canDriver = canDriver;
            // A null driver is accepted and attaches nothing; the other members need a driver to
            // forward to, which SetCanDriverToUse must then supply.
            if (this.canDriver != null)
            {
                this.canDriver.CanMsgReceived += this.CanDriverCanMsgReceived;
                this.canDriver.Deinitialized += this.CanDriverDeinitialized;
                this.canDriver.Initialized += this.CanDriverInitialized;
            }
        }

        public event EventHandler<CanMsgRecvEventArgs> CanMsgReceived;

        public event EventHandler<InitializedEventArgs> Deinitialized;

        public event EventHandler<InitializedEventArgs> Initialized;

        /// <inheritdoc />
        public bool IsCanFdSupported => this.canDriver.IsCanFdSupported;

        public bool IsInitialized => this.canDriver.IsInitialized;

        public bool IsInterFrameDelaySupported => this.canDriver.IsInterFrameDelaySupported;

        public Task DeinitAsync()
        {
            return this.canDriver.DeinitAsync();
        }

        public void Dispose()
        {
            if (this.canDriver != null)
            {
                this.canDriver.CanMsgReceived -= this.CanDriverCanMsgReceived;
                this.canDriver.Deinitialized -= this.CanDriverDeinitialized;
                this.canDriver.Initialized -= this.CanDriverInitialized;

                // The proxy disposes the current driver after detaching from it.
                this.canDriver.Dispose();
            }
        }

        public void Init()
        {
            this.canDriver.Init();
        }

        public void SendMsg(CanMessage msg)
        {
            this.canDriver.SendMsg(msg);
        }

        public void SetCanDriverToUse(ICanDriver canDriver)
        {
            if (canDriver == null)
            {
                throw new ArgumentNullException(nameof(canDriver));
            }

            // Handlers are removed from the old driver first so its events stop reaching
            // subscribers; the old driver is neither deinitialized nor disposed here.
            if (this.canDriver != null)
            {
                this.canDriver.CanMsgReceived -= this.CanDriverCanMsgReceived;
                this.canDriver.Deinitialized -= this.CanDriverDeinitialized;
                this.canDriver.Initialized -= this.CanDriverInitialized;
            }

            this.canDriver = canDriver;

            this.canDriver.CanMsgReceived += this.CanDriverCanMsgReceived;
            this.canDriver.Deinitialized += this.CanDriverDeinitialized;
            this.canDriver.Initialized += this.CanDriverInitialized;
        }

        public void SetInterFrameDelay(uint delayInMicroSec)
        {
            this.canDriver.SetInterFrameDelay(delayInMicroSec);
        }

        /// <summary>
        /// The original sender is passed on, so subscribers see the underlying driver, not the
        /// proxy.
        /// </summary>
        private void CanDriverCanMsgReceived(object sender, CanMsgRecvEventArgs e)
        {
            this.CanMsgReceived?.Invoke(sender, e);
        }

        private void CanDriverDeinitialized(object sender, InitializedEventArgs e)
        {
            this.Deinitialized?.Invoke(sender, e);
        }

        private void CanDriverInitialized(object sender, InitializedEventArgs e)
        {
            this.Initialized?.Invoke(sender, e);
        }
    }
}
