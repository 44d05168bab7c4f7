/*
 * Lists the app lifecycle stages start, sleep and resume as numbered values.
 */
namespace Selviria.IoM.AppFramework.Core.Lifecycle
{
    public enum AppLifecycleEvent
    {
        START = 0,
        SLEEP = 1,
        RESUME = 2,
    }
}
