/*
 * Tracks the app state reported by the App class and broadcasts start, sleep and resume events to
 * subscribed observers. State changes only through the App's AppStateChanged event; OnStart,
 * OnSleep and OnResume publish events without touching it. Each subscriber gets a disposable that
 * removes it again.
 */
using System;
using System.Collections.Generic;
using SpreaderToolbox.Enum;
using Selviria.IoM.AppFramework.Core.Logging;
using Xamarin.Forms;
using SpreaderToolbox.Models.EventArguments;
using Selviria.IoM.AppFramework.Core.Lifecycle;
using IFrameworkAppLifecycleService = Selviria.IoM.AppFramework.Core.Lifecycle.IAppLifecycleService;
using IAppLifecycleService = SpreaderToolbox.Services.AppLifecycle.IAppLifecycleService;

namespace SpreaderToolbox.Services.AppLifecycle
{
    public class AppLifecycleService : IAppLifecycleService, IFrameworkAppLifecycleService
    {
        private readonly List<IObserver<AppLifecycleEvent>> _observers = new List<IObserver<AppLifecycleEvent>>();

        public const string LOGTAG = "AppState";

        private readonly TaggedLogger _logger;

        public AppLifecycleService(IIoMLogger logger)
        {
            _logger = logger.WithTag(LOGTAG);

            // Without an App instance no subscription happens, so State keeps its default value.
            if (Application.Current is App app)
            {
                app.AppStateChanged += OnAppStateChanged;
            }
            else
            {
                _logger.Error("Current application was not of type App. AppLifecycleService was unable to subscribe to lifecycle events.");
            }
        }

        private void OnAppStateChanged(object sender, AppStateChangedEventArgs e)
        {
            _logger.Information($"App state changed to {e.AppState}");
            State = e.AppState;
        }

        public AppState State { get; private set; }

        public void OnStart() => Publish(AppLifecycleEvent.START);

        public void OnSleep() => Publish(AppLifecycleEvent.SLEEP);

        public void OnResume() => Publish(AppLifecycleEvent.RESUME);

        public IDisposable Subscribe(IObserver<AppLifecycleEvent> observer)
        {
            lock (_observers)
            {
                _observers.Add(observer);
            }
            // Disposing removes one occurrence of the observer under the same lock, so an observer
            // subscribed twice needs both handles disposed.
            return Nito.Disposables.Disposable.Create(() => { lock (_observers) _observers.Remove(observer); });
        }

        private void Publish(AppLifecycleEvent lifecycleEvent)
        {
            lock (_observers)
            {
                // Observers run while the lock is held. Because the lock is re-entrant, an
                // observer can unsubscribe from inside OnNext on the same thread, and iterating a
                // copy keeps that removal from changing the list being iterated.
                foreach (var observer in _observers.ToArray())
                {
                    observer.OnNext(lifecycleEvent);
                }
            }
        }
    }
}
