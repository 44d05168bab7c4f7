using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Core.Threading.Exchange
{
    /// <summary>
    /// A response that arrives later: <see cref="Completion"/> finishes with the value given to
    /// <see cref="Complete"/>, the exception given to <see cref="Fail"/>, or is cancelled when the
    /// given token source is cancelled first.
    /// </summary>
    public sealed class FutureResponse<T> : IDisposable
    {
        private readonly TaskCompletionSource<T> completion = new(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly CancellationTokenRegistration registration;

        public FutureResponse(CancellationTokenSource cancellationTokenSource)
        {
            var token = cancellationTokenSource.Token;
            registration = token.Register(() => completion.TrySetCanceled(token));
        }

        public Task<T> Completion => completion.Task;

        /// <returns>False if the response had already been settled.</returns>
        public bool Complete(T response) => completion.TrySetResult(response);

        /// <returns>False if the response had already been settled.</returns>
        public bool Fail(Exception exception) => completion.TrySetException(exception);

        /// <summary>
        /// Stops listening to the token; an unsettled response stays unsettled.
        /// </summary>
        public void Dispose() => registration.Dispose();
    }
}
