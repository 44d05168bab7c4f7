/*
 * Checks whether the BLE environment reports a location-service insufficiency. If so, the step
 * fails with APP scope and keeps the first reported problem so the user can try to resolve it.
 * While failed, it listens for environment changes and asks the step activator to re-run this step
 * on each one, so fixing the problem outside the app lets the flow move on. A passing check or
 * disposal stops the listening.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Env;

using Microsoft.Extensions.Logging;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps
{
    internal sealed class LocationServiceActiveCheckStep : Step, IInitialChecksStep, IStepUserInteractable
    {
        private readonly IStepActivator stepActivator;
        private readonly IBleFramework framework;

        /// <summary>
        /// Keeps the handler from being added twice when activation fails again while already
        /// subscribed.
        /// </summary>
        private bool subscribedFrameworkStateChange = false;

        private ILocationInsufficiency currentInsufficiency = null;

        public LocationServiceActiveCheckStep(
            IStepActivator stepActivator,
            IBleFramework framework,
            ILoggerFactory loggerFactory
        ) : base(loggerFactory)
        {
            this.stepActivator = stepActivator;
            this.framework = framework;
        }

        protected override Task<StepState> DoActivate(CancellationToken cancellationToken = default)
        {
            if (framework.Environment is IInsufficientEnvironment environment
             && environment.LocationService.Any())
            {
                // Only the first insufficiency is kept. Once it is resolved, a later activation
                // picks up whichever one is then first.
                currentInsufficiency = environment.LocationService.First();

                SubscribeFrameworkStateChange();

                return Task.FromResult(StepState.FailedWith(Scope.APP));
            }

            currentInsufficiency = null;

            UnsubscribeFrameworkStateChange();

            return Task.FromResult(StepState.Successful);
        }

        protected override void Dispose(bool disposing)
        {
            UnsubscribeFrameworkStateChange();
            base.Dispose(disposing);
        }

        private void SubscribeFrameworkStateChange()
        {
            if (subscribedFrameworkStateChange)
            {
                return;
            }

            framework.EnvironmentChanged += OnFrameworkEnvironmentChanged;

            subscribedFrameworkStateChange = true;
        }

        private void UnsubscribeFrameworkStateChange()
        {
            // Also runs when nothing was subscribed, for example on a first successful check or on
            // disposal without an earlier failure.
            framework.EnvironmentChanged -= OnFrameworkEnvironmentChanged;

            subscribedFrameworkStateChange = false;
        }

        private void OnFrameworkEnvironmentChanged(object sender, EventArgs args)
        {
            stepActivator.RequestActivation(this);
        }

        public bool Available => State == StepState.Failed;

        public void Notify()
        {
            // currentInsufficiency is null after a successful check, so Notify then does nothing.
            currentInsufficiency?.TryToResolve();
        }
    }
}
