/*
 * Builds TaskFactory instances bound to a scheduler, either given directly or taken from an
 * ITaskSchedulerSource. Their tasks and continuations attach to their parent task, and they use a
 * token that can never be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Threading.Tasks
{
    public static class SchedulerSourceExtensions
    {
        public static TaskFactory CreateFactory(this ITaskSchedulerSource schedulerSource)
        {
            return CreateFactory(schedulerSource.Scheduler);
        }

        public static TaskFactory CreateFactory(this TaskScheduler scheduler)
        {
            return new TaskFactory(new CancellationToken(), TaskCreationOptions.AttachedToParent, TaskContinuationOptions.AttachedToParent, scheduler);
        }
    }
}
