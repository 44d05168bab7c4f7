/*
 * Handle returned to callers of the enforcer: disposing it removes and deactivates its policy, and
 * ToString shows that policy.
 */
using Selviria.IoM.AppFramework.Core;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Policies
{
    internal class PolicyRegistrationToken : SafeDisposable
    {
        private readonly TelemetryPolicyEnforcer enforcer;
        private readonly ITelemetryPolicy policy;

        public PolicyRegistrationToken(TelemetryPolicyEnforcer enforcer, ITelemetryPolicy policy)
        {
            this.enforcer = enforcer;
            this.policy = policy;
        }

        protected override void Dispose(bool disposing)
        {
            // When disposing is false, the policy stays registered and active.
            if (disposing)
            {
                enforcer.Remove(policy);
            }
        }

        public override string ToString()
        {
            return policy.ToString();
        }
    }
}
