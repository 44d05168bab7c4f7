/*
 * Declares start, sleep and resume calls on a service that is observable for lifecycle events.
 */
using System;

namespace Selviria.IoM.AppFramework.Core.Lifecycle
{
    public interface IAppLifecycleService : IObservable<AppLifecycleEvent>
    {
        void OnStart();
        void OnSleep();
        void OnResume();
    }
}
