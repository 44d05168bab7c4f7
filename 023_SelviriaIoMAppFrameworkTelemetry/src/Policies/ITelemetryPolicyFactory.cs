/*
 * Creates a timeout policy from a descriptor, a timeout span, a trigger kind and a callback, each
 * passed as a read-only in parameter.
 */
using System;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Policies
{
    internal interface ITelemetryPolicyFactory
    {
        ITelemetryPolicy CreateTimeoutPolicy(in IDescriptor descriptor, in TimeSpan timeout, in PolicyTrigger trigger, in Action callback);
    }
}
