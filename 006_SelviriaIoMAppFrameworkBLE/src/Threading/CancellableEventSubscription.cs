/*
 * Ties an event subscription to a cancellation token: it subscribes at construction and
 * unsubscribes on cancellation or disposal, which also finishes Completion.
 */
using Selviria.IoM.AppFramework.Core;

namespace Selviria.IoM.AppFramework.BLE.Threading
{
    internal sealed class CancellableEventSubscription : SafeDisposable
    {
        private readonly Action unsubscribe;
        private readonly CancellationTokenRegistration registration;
        private readonly TaskCompletionSource<bool>? completion;

        public CancellableEventSubscription(Action subscribe, Action unsubscribe, CancellationToken cancellationToken)
        {
            this.unsubscribe = unsubscribe;

            // An already cancelled token skips subscribing and registration, and Completion is
            // finished at once.
            if (cancellationToken.IsCancellationRequested)
            {
                Completion = Task.CompletedTask;
                return;
            }

            // Continuations run asynchronously, so awaiting code does not run inline inside the
            // cancellation callback or Dispose.
            completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Completion = completion.Task;

            // Subscribing before registering keeps a cancellation-triggered unsubscribe from
            // running ahead of the subscribe.
            subscribe();
            registration = cancellationToken.Register(Dispose);
        }

        public Task Completion { get; }

        protected override void Dispose(bool disposing)
        {
            registration.Dispose();
            unsubscribe();
            completion?.TrySetResult(true);
        }
    }
}
