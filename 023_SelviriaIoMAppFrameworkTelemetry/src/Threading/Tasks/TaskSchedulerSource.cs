/*
 * Holds a fixed TaskScheduler. ThreadPool builds a new wrapper around TaskScheduler.Default on
 * every read, so separate reads return distinct objects.
 */
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Threading.Tasks
{
    public sealed class TaskSchedulerSource : ITaskSchedulerSource
    {
        public static ITaskSchedulerSource ThreadPool
        {
            get { return new TaskSchedulerSource(TaskScheduler.Default); }
        }


        public TaskSchedulerSource(TaskScheduler scheduler)
        {
            Scheduler = scheduler;
        }

        public TaskScheduler Scheduler { get; }
    }
}
