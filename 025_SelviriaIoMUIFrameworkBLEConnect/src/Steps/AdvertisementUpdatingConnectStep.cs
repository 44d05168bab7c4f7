/*
 * Connects to the peripheral stored in the shared Context, sometimes after rescanning for it, and
 * turns the outcome into a step state. DoActivate fails with APP scope when no peripheral is
 * selected or the environment is not sufficient. It fails with MACHINE scope when the rescan
 * misses the peripheral, when coupling is disabled or when ConnectTo throws. After a failure, the
 * global Notify restarts the initial checks for non-machine failures. For machine failures it sets
 * updateAdvertisement and re-runs this step, so the next activation refreshes the advertisement
 * first. While active, the step button cancels the activation.
 */
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.Discovery;
using Selviria.IoM.AppFramework.BLE.Env;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps
{
    [RequireAfterStep(typeof(IInitialChecksStep))]
    internal sealed class AdvertisementUpdatingConnectStep : Step, ICouplingStep, IGlobalUserInteractable, IStepUserInteractable
    {
        /// <summary>
        /// Emulates period of time that the app requires to take for the user to see
        /// what's being done progress in a coherent way.
        /// </summary>
        public static readonly TimeSpan USABILITY_ADVERTISEMENT_MINDURATION = TimeSpan.FromSeconds(2);

        /// <summary>
        /// DoActivate reads SelectedPeripheral from this shared context and writes the rescanned
        /// peripheral back to it, so later readers see the refreshed instance.
        /// </summary>
        private readonly Context context;
        private readonly IStepActivator stepActivator;
        private readonly IBleFramework framework;
        /// <summary>
        /// Set only by the global Notify after a MACHINE-scope failure and cleared by DoReset. When
        /// true, the next activation calls FindPeripheral before connecting.
        /// </summary>
        private bool updateAdvertisement = false;

        public AdvertisementUpdatingConnectStep(
            Context context, IStepActivator stepActivator,
            IBleFramework framework,
            ILoggerFactory loggerFactory) : base(loggerFactory)
        {
            this.context = context;
            this.stepActivator = stepActivator;
            this.framework = framework;

            // The three minutes cover the whole activation, including the optional rescan and the
            // pairing connect.
            ActivationTimeout = TimeSpan.FromMinutes(3);
        }

        protected override async Task<StepState> DoActivate(CancellationToken cancellationToken = default)
        {
            IBlePeripheral? peripheral = context.SelectedPeripheral;

            if (peripheral is null)
            {
                return StepState.FailedWith(Scope.APP);
            }

            if (framework.Environment is not ISufficientEnvironment environment)
            {
                return StepState.FailedWith(Scope.APP);
            }

            // It is required to FindPeripheral to assure that the advertisement is up to date for
            // the following ConnectTo to succeed.
            if (updateAdvertisement)
            {
                Task<DiscoveryResult> update = environment!.FindPeripheral(peripheral, cancellationToken);
                // Awaiting both tasks makes the rescan last at least two seconds. For example, a
                // scan that ends after 0.5 s still waits until the 2 s delay ends. If the token is
                // cancelled, the cancelled delay makes this await throw, and that exception leaves
                // DoActivate without being mapped to a state.
                await Task.WhenAll(update, Task.Delay(USABILITY_ADVERTISEMENT_MINDURATION, cancellationToken)).ConfigureAwait(false);

                // Result does not block here, because WhenAll has already completed the task. Any
                // result other than PeripheralFound counts as a machine failure.
                if (update.Result is PeripheralFound found)
                {
                    peripheral = context.SelectedPeripheral = found.Peripheral;
                }
                else
                {
                    return StepState.FailedWith(Scope.MACHINE);
                }
            }

            // A peripheral without manufacturer data gives null here. The comparison below is then
            // false, so only an explicit DISABLED flag stops the connection attempt.
            ManufacturerSpecificAdvertisement? machineData = peripheral.ManufacturerAdvertisement;

            if (machineData?.Coupling == ManufacturerSpecificAdvertisement.CouplingFlag.DISABLED)
            {
                return StepState.FailedWith(Scope.MACHINE);
            }

            // In case the step is re-activated during the waiting delay for the connection to ble peripheral.
            // Then the step would either fail or succeed with minimum delay
            if (framework.Environment is not ISufficientEnvironment environment2)
            {
                return StepState.FailedWith(Scope.APP);
            }

            // The bare catch maps every exception from ConnectTo to a MACHINE failure, including a
            // cancellation raised inside it.
            try { await environment2.ConnectTo(peripheral, ConnectTransitionOptions.INITIAL_PAIRING, cancellationToken).ConfigureAwait(false); }
            catch
            {
                return StepState.FailedWith(Scope.MACHINE);
            }

            return StepState.Successful;
        }

        protected override void DoReset() => updateAdvertisement = false;

        /// <summary>
        /// The global action is offered only after a failure, and TextProvider labels it with the
        /// companion pairing failure text.
        /// </summary>
        bool IGlobalUserInteractable.Available => State == StepState.Failed;
        void IGlobalUserInteractable.Notify()
        {
            // APP-scope failures (no selection, insufficient environment) are retried from the
            // initial checks. Only machine-side failures retry this step with a fresh
            // advertisement.
            if (State.Scope != Scope.MACHINE)
            {
                stepActivator.RequestActivation<IInitialChecksStep>();
                return;
            }

            updateAdvertisement = true;
            stepActivator.RequestActivation(this);
        }

        bool IStepUserInteractable.Available => State == StepState.Active;
        /// <summary>
        /// Available only while Active, matching the Cancel text TextProvider gives an active
        /// coupling step.
        /// </summary>
        void IStepUserInteractable.Notify() => CancelActivation();
    }
}
