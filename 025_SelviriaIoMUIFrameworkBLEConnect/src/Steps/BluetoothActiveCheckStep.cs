using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Env;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps
{
    internal sealed class BluetoothActiveCheckStep : Step, IInitialChecksStep
    {
        private readonly IStepActivator stepActivator;
        private readonly IBleFramework framework;
        private bool subscribedFrameworkStateChange = false;
        private IBluetoothInsufficiency? currentInsufficiency = null;

        public BluetoothActiveCheckStep(
            IStepActivator stepActivator, IBleFramework framework,
            ILoggerFactory loggerFactory) : base(loggerFactory)
        {
            this.stepActivator = stepActivator;
            this.framework = framework;
        }

        protected override Task<StepState> DoActivate(CancellationToken cancellationToken = default)
        {
            // Only the first reported Bluetooth-stack insufficiency is kept and offered to the
            // user to resolve.
            if (framework.Environment is IInsufficientEnvironment insufficient &&
                insufficient.BluetoothStack.Any())
            {
                currentInsufficiency = insufficient.BluetoothStack.First();

                // While the step is failed, environment changes re-activate it, so turning
                // Bluetooth on makes the step pass without the user pressing a button.
                SubscribeFrameworkStateChange();

                return Task.FromResult(StepState.FailedWith(Scope.APP));
            }

            currentInsufficiency = null;

            // Unsubscribing once the step succeeds stops later environment changes from re-running
            // a passed check.
            UnsubscribeFrameworkStateChange();

            return Task.FromResult(StepState.Successful);
        }

        protected override void Dispose(bool disposing)
        {
            UnsubscribeFrameworkStateChange();

            base.Dispose(disposing);
        }

        bool IStepUserInteractable.Available => State == StepState.Failed;
        void IStepUserInteractable.Notify()
        {
            currentInsufficiency?.TryToResolve();
        }

        /// <summary>
        /// Use this way of monitoring the bluetooth stack to emulate/mimic a periodic status checking.
        /// A first improvement would be to check if GetInsufficiencies throws and then fall back on above mechanism.
        /// Or to implement a global timer or framework checking intend to ease the burden on UI to handle such thing.
        /// </summary>
        private void SubscribeFrameworkStateChange()
        {
            // The guard prevents repeated failures from attaching the handler more than once,
            // which would request activation several times per event.
            if (subscribedFrameworkStateChange) { return; }

            framework.EnvironmentChanged += OnFrameworkEnvironmentChanged;
            subscribedFrameworkStateChange = true;
        }

        /// <summary>
        /// Use this way of monitoring the bluetooth stack to emulate/mimic a periodic status checking.
        /// A first improvement would be to check if GetInsufficiencies throws and then fall back on above mechanism.
        /// Or to implement a global timer or framework checking intend to ease the burden on UI to handle such thing.
        /// </summary>
        private void UnsubscribeFrameworkStateChange()
        {
            // Removing a handler that was never attached does nothing, so this is safe to call
            // from both the success path and Dispose.
            framework.EnvironmentChanged -= OnFrameworkEnvironmentChanged;
            subscribedFrameworkStateChange = false;
        }

        private void OnFrameworkEnvironmentChanged(object? sender, EventArgs args)
        {
            stepActivator.RequestActivation(this);
        }
    }
}
