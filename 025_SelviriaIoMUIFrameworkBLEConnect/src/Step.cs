using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    /// <summary>
    /// Base of the steps: an activation makes the step Active, then takes the state DoActivate
    /// returns. A cancelled activation fails with <see cref="Scope.ABORTED"/>, one that throws with
    /// <see cref="Scope.GENERIC"/>. A reset or a newer activation discards the result of a running one.
    /// </summary>
    internal abstract class Step : IStep
    {
        private readonly object gate = new();
        private CancellationTokenSource? activation;
        private int generation;

        protected Step(ILoggerFactory loggerFactory)
        {
            Logger = loggerFactory.CreateLogger(GetType());
        }

        protected ILogger Logger { get; }

        public event EventHandler<StepStateChangedEventArgs>? StateChanged;

        public StepState State { get; private set; } = StepState.Pending;

        /// <summary>
        /// Time an activation may take before it is cancelled; unlimited unless a step sets it.
        /// </summary>
        public TimeSpan ActivationTimeout { get; protected set; } = Timeout.InfiniteTimeSpan;

        public async Task Activate(CancellationToken cancellationToken = default)
        {
            CancellationTokenSource source;
            int current;
            lock (gate)
            {
                activation?.Cancel();
                source = activation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                current = ++generation;
            }

            source.CancelAfter(ActivationTimeout);
            SetState(StepState.Active, current);

            StepState result;
            try
            {
                result = await DoActivate(source.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                result = StepState.FailedWith(Scope.ABORTED);
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Activation of {Step} failed", GetType().Name);
                result = StepState.FailedWith(Scope.GENERIC);
            }

            SetState(result, current);
        }

        protected abstract Task<StepState> DoActivate(CancellationToken cancellationToken = default);

        public void Reset()
        {
            int current;
            lock (gate)
            {
                activation?.Cancel();
                activation = null;
                current = ++generation;
            }

            DoReset();
            SetState(StepState.Pending, current);
        }

        protected virtual void DoReset()
        {
        }

        /// <summary>
        /// Cancels a running activation; the step then fails with <see cref="Scope.ABORTED"/>.
        /// </summary>
        public void CancelActivation()
        {
            lock (gate)
            {
                activation?.Cancel();
            }
        }

        private void SetState(StepState state, int activationGeneration)
        {
            StepState old;
            lock (gate)
            {
                if (activationGeneration != generation || ReferenceEquals(State, state))
                {
                    return;
                }

                old = State;
                State = state;
            }

            StateChanged?.Invoke(this, new StepStateChangedEventArgs(this, old));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                CancelActivation();
            }
        }
    }
}
