/*
 * Final step: asks the host delegate, through the context, whether the connection works and maps
 * the answer to a step state. A Successful result succeeds. A Failed result records its resolution
 * title and user message and fails with MACHINE scope. Any other result, or an exception, fails
 * with APP scope. Once the step has completed, the global action goes back to peripheral discovery
 * after a failure and otherwise completes the context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps
{
    [RequireAfterStep(typeof(IPeripheralDiscoveringStep))]
    internal sealed class SummaryStep : Step, IGlobalUserInteractable
    {
        private readonly IStepActivator stepActivator;
        private readonly Context context;

        public SummaryStep(Context context, IStepActivator stepActivator, ILoggerFactory loggerFactory)
            : base(loggerFactory)
        {
            this.context = context;
            this.stepActivator = stepActivator;
        }
        
        public string PeripheralName => context.SelectedPeripheral?.Name ?? string.Empty;

        protected override async Task<StepState> DoActivate(CancellationToken cancellationToken = default)
        {
            try
            {
                var connectionState = await context.CheckConnection();

                // The texts are cleared only after the check returns, so a success does not keep
                // messages from an earlier failure. If the check throws, the old texts remain.
                FailureResolutionTitle = null;
                FailureMessage = null;

                switch (connectionState)
                {
                    case ConnectionCheckResult.Successful:
                        return StepState.Successful;
                    case ConnectionCheckResult.Failed failure:
                        FailureResolutionTitle = failure.ResolutionTitle;
                        FailureMessage = failure.UserMessage;

                        return StepState.FailedWith(Scope.MACHINE);
                    default:
                        return StepState.FailedWith(Scope.APP);
                }
            }
            catch
            {
                return StepState.FailedWith(Scope.APP);
            }
        }

        public string FailureResolutionTitle { get; private set; }

        public string FailureMessage { get; private set; }

        public bool Available => State.IsCompleted();

        public void Notify()
        {
            // A failed summary sends the flow back to discovery instead of finishing, so a new
            // scan and connect can follow.
            if (State == StepState.Failed)
            {
                stepActivator.RequestActivation<IPeripheralDiscoveringStep>();
                return;
            }

            context.Complete();
        }
    }
}
