/*
 * Connects to the peripheral chosen earlier in the flow, using initial pairing, and turns the
 * outcome into a step state. Activation fails with APP scope when no peripheral is selected or the
 * BLE environment is not sufficient. It fails with MACHINE scope when the advertisement says
 * coupling is disabled or the connect call throws. After a failure, the global action sends the
 * user back to discovery for machine problems and to the initial checks otherwise; while the step
 * is active, the per-step action cancels the pending connect.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.Env;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Microsoft.Extensions.Logging;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps
{
    [RequireAfterStep(typeof(IInitialChecksStep))]
    [RequireAfterStep(typeof(IPeripheralDiscoveringStep))]
    internal sealed class CompanionDevicePairingAwareConnectStep : Step, ICouplingStep, IGlobalUserInteractable, IStepUserInteractable
    {
        private readonly Context context;
        private readonly IStepActivator stepActivator;
        private readonly IBleFramework framework;

        public CompanionDevicePairingAwareConnectStep(
            Context context,
            IStepActivator stepActivator,
            IBleFramework framework,
            ILoggerFactory loggerFactory
        ) : base(loggerFactory)
        {
            this.context = context;
            this.stepActivator = stepActivator;
            this.framework = framework;

            // Sets the activation limit inherited from Step to three minutes for the pairing
            // connect.
            ActivationTimeout = TimeSpan.FromMinutes(3);
        }

        protected override async Task<StepState> DoActivate(CancellationToken cancellationToken = default)
        {
            var peripheral = context.SelectedPeripheral;
            if (peripheral == null)
            {
                return StepState.FailedWith(Scope.APP);
            }

            var spec = peripheral.ManufacturerAdvertisement;
            // A missing advertisement makes spec?.Coupling null, which is not DISABLED, so the
            // step still tries to connect; only an explicit DISABLED flag fails here.
            if (spec?.Coupling == ManufacturerSpecificAdvertisement.CouplingFlag.DISABLED)
            {
                return StepState.FailedWith(Scope.MACHINE);
            }

            if (framework.Environment is not ISufficientEnvironment environment)
            {
                return StepState.FailedWith(Scope.APP);
            }

            try
            {
                // peripheral was checked for null above, so the null-forgiving operator only
                // quiets the compiler.
                await environment.ConnectTo(
                                     peripheral!,
                                     ConnectTransitionOptions.INITIAL_PAIRING,
                                     cancellationToken
                                 )
                                 .ConfigureAwait(false);

                return StepState.Successful;
            }
            catch (Exception)
            {
                // Every exception lands here, including an OperationCanceledException from the
                // token, and each one is reported as a MACHINE failure.
                return StepState.FailedWith(Scope.MACHINE);
            }
        }

        bool IGlobalUserInteractable.Available => State == StepState.Failed;

        void IGlobalUserInteractable.Notify()
        {
            // Example: a connect that threw (MACHINE) goes back to the peripheral-discovering step
            // so a new scan can run, while an APP failure such as a missing peripheral goes back
            // to the initial checks.
            switch (State.Scope)
            {
                case Scope.MACHINE:
                    stepActivator.RequestActivation<IPeripheralDiscoveringStep>();
                    break;
                default:
                    stepActivator.RequestActivation<IInitialChecksStep>();
                    break;
            }
        }

        bool IStepUserInteractable.Available => State == StepState.Active;

        void IStepUserInteractable.Notify()
        {
            // Lets the user abort a connect that is still in progress.
            CancelActivation();
        }
    }
}
