/*
 * Reports whether Android location services are switched on and raises an event when that setting
 * changes. Status is read fresh from the platform location manager on each access, through the
 * AndroidX compat helper. A broadcast receiver, registered at construction, calls
 * NotifyStateChanged, which forwards to StatusChanged subscribers. Disposing releases the manager
 * and unregisters the receiver.
 */
using System;
using Android.Content;
using Selviria.IoM.AppFramework.BLE.Precondition.Location;
using Selviria.IoM.AppFramework.Core;
using AndroidX.Core.Location;
using AndroidApp = global::Android.App.Application;
using AndroidLocationManager = global::Android.Locations.LocationManager;

namespace Selviria.IoM.AppFramework.BLE.Android.Precondition
{
    internal sealed class AndroidLocationServicesAvailabilityService : SafeDisposable, ILocationServicesAvailabilityService, IStateChangedObserver
    {
        private AndroidLocationManager manager;
        private LocationServiceStateChangedBroadcastReceiver stateChangedBroadcastReceiver;

        /// <summary>
        /// Uses the application-wide context, so the receiver is registered for the app's lifetime
        /// until Dispose.
        /// </summary>
        public AndroidLocationServicesAvailabilityService()
            : this(AndroidApp.Context)
        {
        }

        public AndroidLocationServicesAvailabilityService(Context context)
        {
            manager = AndroidLocationManager.FromContext(context);
            // The receiver is registered right away, so setting changes made after construction
            // reach StatusChanged.
            stateChangedBroadcastReceiver = new LocationServiceStateChangedBroadcastReceiver(this);
            stateChangedBroadcastReceiver.Register(context);
        }

        public event EventHandler StatusChanged;

        public LocationServiceAvailability Status
        {
            get
            {
                if (LocationManagerCompat.IsLocationEnabled(manager))
                {
                    return LocationServiceAvailability.LocationServicesAvailable;
                }

                return LocationServiceAvailability.LocationServicesUnavailable;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // On the finalizer path, the managed wrappers are left alone.
            if (!disposing)
            {
                return;
            }

            manager?.Dispose();
            manager = null;

            stateChangedBroadcastReceiver?.Unregister();
            stateChangedBroadcastReceiver = null;
        }

        /// <summary>
        /// The event carries no state, so handlers read Status to learn the new value.
        /// </summary>
        public void NotifyStateChanged()
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
