/*
 * Holds the flow until the user confirms that coupling mode is on at the machine. The activation
 * task completes only when the global action reports success or the token cancels it. The per-step
 * action is always available and asks the host to show the coupling instructions.
 */
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps
{
    internal sealed class ConfirmCouplingModeEnabledStep : Step, IConfirmStateStep, IGlobalUserInteractable, IStepUserInteractable
    {
        private readonly Context context;

        private TaskCompletionSource<StepState> waitingForUserInteractionSource = null;

        public ConfirmCouplingModeEnabledStep(Context context, ILoggerFactory loggerFactory) : base(loggerFactory)
        {
            this.context = context;
        }

        protected override Task<StepState> DoActivate(CancellationToken cancellationToken = default)
        {
            // Each activation gets a fresh source, so a re-activation waits for a new
            // confirmation. Continuations run asynchronously so that the caller of Notify does not
            // run the step's follow-up work.
            waitingForUserInteractionSource =
                new TaskCompletionSource<StepState>(TaskCreationOptions.RunContinuationsAsynchronously);

            cancellationToken.Register(
                                 () =>
                                 {
                                     waitingForUserInteractionSource?.TrySetCanceled();
                                 }
                             );


            return waitingForUserInteractionSource.Task;
        }

        bool IGlobalUserInteractable.Available => State == StepState.Active;

        void IGlobalUserInteractable.Notify()
        {
            // TrySetResult ignores repeated presses once the task has finished.
            waitingForUserInteractionSource?.TrySetResult(StepState.Successful);
        }

        bool IStepUserInteractable.Available => true;

        void IStepUserInteractable.Notify()
        {
            context.DisplayUserInformation(DisplayableUserInformation.ACTIVATE_COUPLING);
        }
    }
}
