/*
 * Waits for the user to confirm being in range of the machine. The activation task succeeds when
 * Notify is called, or it is canceled through the token.
 */
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps
{
    internal sealed class ConfirmInMachineRangeStep : Step, IConfirmStateStep, IGlobalUserInteractable
    {
        private TaskCompletionSource<StepState> waitingForUserInteractionSource = null;

        public ConfirmInMachineRangeStep(ILoggerFactory loggerFactory) : base(loggerFactory)
        {
        }

        protected override Task<StepState> DoActivate(CancellationToken cancellationToken = default)
        {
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

        public bool Available => State == StepState.Active;

        public void Notify()
        {
            // Before any activation the source is null, so the call does nothing. After the task
            // has finished, TrySetResult has no effect.
            waitingForUserInteractionSource?.TrySetResult(StepState.Successful);
        }
    }
}
