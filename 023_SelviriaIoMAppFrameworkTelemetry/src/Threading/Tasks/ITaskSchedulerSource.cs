using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Threading.Tasks
{
    /// <summary>
    /// Lets callers choose the scheduler their tasks run on.
    /// </summary>
    public interface ITaskSchedulerSource
    {
        /// <summary>
        /// The scheduling behaviour for the <seealso cref="Task"/>
        /// </summary>
        TaskScheduler Scheduler { get; }
    }
}
