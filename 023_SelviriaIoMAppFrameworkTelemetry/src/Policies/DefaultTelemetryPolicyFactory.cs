/*
 * Builds timeout policies. Each request creates a delay timer whose expiry callback is queued on a
 * task factory obtained from the scheduler source. The timer is wrapped in a policy that restarts
 * it either when a signal for the descriptor arrives or when the descriptor's latest value
 * changes. The policy is returned without being activated, and activation is left to the caller.
 */
using System;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Timers;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Threading.Tasks;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using Nito.AsyncEx;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Policies
{
    internal class DefaultTelemetryPolicyFactory : ITelemetryPolicyFactory
    {
        private readonly ITimerFactory timerFactory;
        private readonly TaskFactory taskFactory;
        private readonly ISignalSource signalSource;
        private readonly ILatestValueLookup latestValueLookup;

        public DefaultTelemetryPolicyFactory(ITimerFactory timerFactory, ITaskSchedulerSource schedulerSource, ISignalSource signalSource, ILatestValueLookup latestValueLookup)
        {
            this.timerFactory = timerFactory;
            // The task factory is created once here and shared by every timer callback this
            // instance produces.
            this.taskFactory = schedulerSource.CreateFactory();
            this.signalSource = signalSource;
            this.latestValueLookup = latestValueLookup;
        }

        public ITelemetryPolicy CreateTimeoutPolicy(in IDescriptor descriptor, in TimeSpan timeout, in PolicyTrigger trigger, in Action callback)
        {
            var timer = timerFactory.NewDelay(timeout, BindToTaskFactory(callback));
            // RECEIVED watches the signal source and CHANGED watches the latest-value lookup; any
            // other value throws ArgumentOutOfRangeException.
            return trigger switch
            {
                PolicyTrigger.RECEIVED => CreateDescriptorReceivedTimeoutPolicy(descriptor, timer),
                PolicyTrigger.CHANGED => CreateTelemetryValueChangedTimeoutPolicy(descriptor, timer),
                _ => throw new ArgumentOutOfRangeException(nameof(trigger), trigger, $"Expected {PolicyTrigger.RECEIVED} or {PolicyTrigger.CHANGED}"),
            };
        }

        private TelemetryValueChangedTimeoutPolicy CreateTelemetryValueChangedTimeoutPolicy(IDescriptor descriptor, IDelay timer)
        {
            return new TelemetryValueChangedTimeoutPolicy(latestValueLookup, descriptor, timer);
        }

        private DescriptorReceivedTimeoutPolicy CreateDescriptorReceivedTimeoutPolicy(IDescriptor descriptor, IDelay timer)
        {
            return new DescriptorReceivedTimeoutPolicy(signalSource, descriptor, timer);
        }

        private Action BindToTaskFactory(Action callback)
        {
            // The timer callback only queues the user callback and passes the resulting task to
            // Ignore, so it does not wait for the user callback to finish.
            return () => taskFactory.StartNew(callback).Ignore();
        }
    }
}
