/*
 * Checks and requests the Bluetooth permission through the permission service and succeeds as soon
 * as it is granted. Otherwise it keeps the first Bluetooth insufficiency of an insufficient
 * environment and fails with APP scope. If no such insufficiency exists, it throws. The step
 * button asks that insufficiency to resolve itself. When the app resumes, a failed step requests
 * its own reactivation, so the permission is checked again after the user returns.
 */
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Env;
using Selviria.IoM.AppFramework.BLE.Permissions;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps
{
    internal class BluetoothPermissionStep : Step, IStepUserInteractable, IStepOnAppResumeAware
    {
        private readonly IStepActivator stepActivator;
        private readonly IBleFramework framework;
        private readonly IBluetoothPermissionService bluetoothPermissionService;
        /// <summary>
        /// Holds the insufficiency from the last failed activation. A later successful activation
        /// does not clear it, but Notify is only offered while Failed.
        /// </summary>
        private IBluetoothInsufficiency? currentInsufficiency = null;

        public BluetoothPermissionStep(IStepActivator stepActivator, IBleFramework framework, IBluetoothPermissionService bluetoothPermissionService, ILoggerFactory loggerFactory) : base(loggerFactory)
        {
            this.stepActivator = stepActivator;
            this.framework = framework;
            this.bluetoothPermissionService = bluetoothPermissionService;
        }

        protected override async Task<StepState> DoActivate(CancellationToken cancellationToken = default)
        {
            // A granted permission returns at once, without looking at the environment.
            if (await bluetoothPermissionService.CheckAndRequestPermission().ConfigureAwait(false)) { return StepState.Successful; }

            if (framework.Environment is IInsufficientEnvironment insufficient &&
                insufficient.BluetoothStack.Any())
            {
                currentInsufficiency = insufficient.BluetoothStack.First();
                return StepState.FailedWith(Scope.APP);
            }

            // Permission not granted and stack does not handle this situation
            throw new InvalidOperationException("Permission was not granted and the bluetooth stack has no insufficiencies");
        }

        /// <inheritdoc/>
        public bool Available => State == StepState.Failed;

        /// <inheritdoc/>
        public void Notify() => currentInsufficiency?.TryToResolve();

        /// <inheritdoc/>
        public void OnAppResumed()
        {
            // Only a failed step reactivates, so resuming the app never restarts an active or
            // successful check.
            if (State == StepState.Failed)
            {
                stepActivator.RequestActivation(this);
            }
        }
    }
}
