/*
 * Keeps the list of active policies. A timeout request is built by the factory, stored and
 * activated, and then handed back as a token whose disposal removes it again. Disposing the
 * enforcer deactivates every policy still listed.
 */
using System;
using System.Collections.Generic;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Policies
{
    internal class TelemetryPolicyEnforcer : SafeDisposable, ITelemetryPolicyEnforcer
    {
        private readonly ITelemetryPolicyFactory policyFactory;
        private readonly List<ITelemetryPolicy> policies = new List<ITelemetryPolicy>();

        public TelemetryPolicyEnforcer(ITelemetryPolicyFactory policyFactory)
        {
            this.policyFactory = policyFactory;
        }

        public IDisposable AddTimeoutForDescriptor(in IDescriptor descriptor, in TimeSpan timeout, in PolicyTrigger trigger, in Action callback)
        {
            // Zero and negative timeouts are rejected before any policy or timer is created.
            if (timeout <= TimeSpan.Zero)
            {
                throw new ArgumentException("Timeout value has to be positive and non-zero", nameof(timeout));
            }

            var policy = policyFactory.CreateTimeoutPolicy(descriptor, timeout, trigger, callback);
            Add(policy);

            return new PolicyRegistrationToken(this, policy);
        }

        internal void Add(ITelemetryPolicy policy)
        {
            policies.Add(policy);
            // The policy is listed before it is activated, and Remove undoes these steps in
            // reverse order.
            policy.Activate();
        }

        internal void Remove(ITelemetryPolicy policy)
        {
            policy.Deactivate();
            policies.Remove(policy);
        }

        protected override void Dispose(bool disposing)
        {
            // Policies are deactivated but left in the list, whatever the disposing flag.
            policies.ForEach(policy => policy.Deactivate());
        }
    }
}
