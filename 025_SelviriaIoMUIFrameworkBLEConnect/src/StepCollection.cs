using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    /// <summary>
    /// Activates its steps one after another while they succeed; the flow stops at a step that
    /// fails and goes on when a step is reset to and activated again.
    /// </summary>
    internal sealed class StepCollection : Collection<IStep>, IStepCollection
    {
        /// <summary>
        /// Kept across calls, so a later call with a default token runs under the last cancellable
        /// token that was given.
        /// </summary>
        private CancellationToken flowToken;

        public event EventHandler<StepStateChangedEventArgs>? StateChanged;

        public bool IsSuccessful => Count > 0 && this.All(step => step.State == StepState.Successful);

        /// <summary>
        /// The furthest step reached, or the first one before the flow starts.
        /// </summary>
        public IStep CurrentStep => this.LastOrDefault(step => step.State != StepState.Pending) ?? this.FirstOrDefault();

        /// <summary>
        /// A step may only follow the steps its <see cref="RequireAfterStepAttribute"/>s name.
        /// </summary>
        protected override void InsertItem(int index, IStep item)
        {
            // A step equal to one already present is refused; each entry is subscribed once, and
            // RemoveItem unsubscribes it once.
            if (Contains(item))
            {
                throw new DuplicateEntryException($"{item.GetType().Name} is already in the collection");
            }

            foreach (RequireAfterStepAttribute requirement in item.GetType().GetCustomAttributes<RequireAfterStepAttribute>())
            {
                // Only the steps before the insertion point can satisfy a requirement, so a
                // required step must be added first.
                if (!this.Take(index).Any(requirement.IsFulfilledBy))
                {
                    throw new StepRequirementException($"{item.GetType().Name}: {requirement}");
                }
            }

            base.InsertItem(index, item);
            // Subscribed only after the checks pass, so a refused step never gets a handler.
            item.StateChanged += OnStepStateChanged;
        }

        protected override void RemoveItem(int index)
        {
            this[index].StateChanged -= OnStepStateChanged;
            base.RemoveItem(index);
        }

        public async Task ActivateNext(CancellationToken cancellationToken = default)
        {
            if (cancellationToken.CanBeCanceled)
            {
                flowToken = cancellationToken;
            }

            // Steps already Successful are not run again; the flow resumes at the first Pending
            // one.
            IStep? next = this.FirstOrDefault(step => step.State == StepState.Pending);
            // Cancellation is checked only between steps; a running step sees it through the token
            // passed to Activate.
            while (next != null && !flowToken.IsCancellationRequested)
            {
                await next.Activate(flowToken).ConfigureAwait(false);
                // Failed, or still Active, stops the flow here until ResetToAndActivate is called.
                if (next.State != StepState.Successful)
                {
                    return;
                }

                // Searches only after the step just run, so an earlier step that fell back to
                // Pending is not re-run in this pass.
                next = this.Skip(IndexOf(next) + 1).FirstOrDefault(step => step.State == StepState.Pending);
            }
        }

        public Task ResetToAndActivate(IStep step, CancellationToken cancellationToken = default)
        {
            int index = IndexOf(step);
            if (index < 0)
            {
                throw new StepNotFoundException($"{step.GetType().Name} is not in the collection");
            }

            // The given step and all after it are reset, the last one first.
            foreach (IStep later in this.Skip(index).Reverse())
            {
                later.Reset();
            }

            return ActivateNext(cancellationToken);
        }

        public Task ResetToAndActivate<TStep>(CancellationToken cancellationToken = default) where TStep : IStep
        {
            // The first step of that type in collection order.
            IStep step = this.OfType<TStep>().Cast<IStep>().FirstOrDefault()
                ?? throw new StepNotFoundException($"No {typeof(TStep).Name} in the collection");
            return ResetToAndActivate(step, cancellationToken);
        }

        /// <summary>
        /// Re-raised with the collection as sender.
        /// </summary>
        private void OnStepStateChanged(object? sender, StepStateChangedEventArgs args) => StateChanged?.Invoke(this, args);

        public void Dispose()
        {
            foreach (IStep step in this)
            {
                step.StateChanged -= OnStepStateChanged;
                step.Dispose();
            }
        }
    }
}
