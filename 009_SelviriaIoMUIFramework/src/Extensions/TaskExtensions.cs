using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets a task run without being awaited; if it faults, its exception is thrown again on
        /// the main thread, so the failure is not lost silently.
        /// </summary>
        public static void ThrowOnMainThread(this Task task)
        {
            task.ContinueWith(
                faulted =>
                {
                    var exception = faulted.Exception.InnerExceptions.Count == 1
                        ? faulted.Exception.InnerException
                        : faulted.Exception;
                    Device.BeginInvokeOnMainThread(() => ExceptionDispatchInfo.Capture(exception).Throw());
                },
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
