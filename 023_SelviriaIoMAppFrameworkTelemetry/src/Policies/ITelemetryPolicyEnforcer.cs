using System;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Policies
{
    /// <summary>
    /// Watches that descriptors keep arriving and reports when they stop.
    /// </summary>
    public interface ITelemetryPolicyEnforcer
    {
        /// <summary>
        /// Enforces an arbitrary <seealso cref="IDescriptor"/> to have been received.
        /// </summary>
        /// <param name="descriptor">The descriptor to enforce being received.</param>
        /// <param name="timeout">The max period between two receivings of the <paramref name="descriptor"/>.</param>
        /// <param name="trigger">The event triggering the timeout enforcement.</param>
        /// <param name="callback">A callback to be invoked when the enforcement causes a timeout.</param>
        public IDisposable AddTimeoutForDescriptor(in IDescriptor descriptor, in TimeSpan timeout, in PolicyTrigger trigger, in Action callback);
    }

    /// <summary>
    /// RECEIVED counts any new reception; CHANGED counts only a reception whose value differs from
    /// the last one.
    /// </summary>
    public enum PolicyTrigger
    {
        RECEIVED,
        CHANGED,
    }
}
