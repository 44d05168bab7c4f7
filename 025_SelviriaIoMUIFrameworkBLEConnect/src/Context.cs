/*
 * Holds the state that the connection steps share. It keeps the peripheral the user selected and
 * forwards completion, user messages and connection checks to the delegate passed to Start. Until
 * Start gets a non-null delegate, notifications are dropped silently.
 */
using Selviria.IoM.AppFramework.BLE;
using System.Threading.Tasks;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    internal sealed class Context
    {
        private IConnectionEstablishmentDelegate callback;

        public IBlePeripheral SelectedPeripheral { get; set; }

        public bool IsStarted => this.callback != null;

        public void Start(IConnectionEstablishmentDelegate callback)
        {
            this.callback = callback;
        }

        public void Complete()
        {
            this.callback?.NotifyConnectionEstablished();
        }

        public void DisplayUserInformation(DisplayableUserInformation information)
        {
            this.callback?.DisplayUserInformation(information);
        }

        /// <summary>
        /// With no delegate the check completes at once as successful, so steps can run before
        /// Start is called.
        /// </summary>
        public Task<ConnectionCheckResult> CheckConnection()
        {
            //If not defined, return Success by default
            if (this.callback == null)
            {
                return Task.FromResult( ConnectionCheckResult.Success() );
            }
            return this.callback.CheckConnection();
        }
    }
}
