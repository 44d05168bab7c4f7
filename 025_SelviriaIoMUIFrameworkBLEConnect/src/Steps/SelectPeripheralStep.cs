/*
 * Finds a peripheral through the sufficient BLE environment and stores it in the shared context as
 * the selection used by later steps. With no prior selection it runs a general scan. With a
 * selection it searches for that peripheral again and replaces the context entry with the instance
 * it finds. DoReset clears the selection, so the next activation runs a general scan. After a
 * failure, the global action rescans for MACHINE failures and returns to the initial checks for
 * any other scope.
 */
using System.Threading;
using System.Threading.Tasks;

using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Discovery;
using Selviria.IoM.AppFramework.BLE.Env;

using Microsoft.Extensions.Logging;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps
{
    internal sealed class SelectPeripheralStep : Step, IPeripheralDiscoveringStep, IGlobalUserInteractable
    {
        private readonly IBleFramework framework;
        private readonly IStepActivator activator;
        private readonly Context context;

        public SelectPeripheralStep(
            Context context,
            IStepActivator activator,
            IBleFramework framework,
            ILoggerFactory loggerFactory
        ) : base(loggerFactory)
        {
            this.context = context;
            this.framework = framework;
            this.activator = activator;
        }

        protected override async Task<StepState> DoActivate(CancellationToken cancellationToken = default)
        {
            if (framework.Environment is not ISufficientEnvironment sufficient)
            {
                return StepState.FailedWith(Scope.APP);
            }

            //forces BLE scan to... scan
            DiscoveryResult result = context.SelectedPeripheral == null
                ? await sufficient.FindPeripheral(cancellationToken)
                                  .ConfigureAwait(false)
                : await sufficient.FindPeripheral(context.SelectedPeripheral, cancellationToken)
                                  .ConfigureAwait(false);

            // Any discovery result other than PeripheralFound counts as a machine-side failure,
            // such as a scan that ends without a match.
            if (result is PeripheralFound found)
            {
                context.SelectedPeripheral = found.Peripheral;
                return StepState.Successful;
            }

            return StepState.FailedWith(Scope.MACHINE);
        }

        protected override void DoReset()
        {
            context.SelectedPeripheral = null;
        }

        public bool Available => State == StepState.Failed;

        public void Notify()
        {
            // Example: a scan that found nothing (MACHINE) re-activates this step to scan again,
            // while an unsuitable environment (APP) goes back to the initial checks.
            switch (State.Scope)
            {
                case Scope.MACHINE:
                    //re-run scan
                    activator.RequestActivation(this);
                    break;
                default:
                    //prompt user to resolve app failure
                    activator.RequestActivation<IInitialChecksStep>();
                    break;
            }
        }
    }
}
