/*
 * Works out a monitoring state from the first stored connection, the device type, the timeout
 * service and the stored settings, and raises StateChanged with a freshly computed state whenever
 * a timeout, BLE environment or connection target event arrives. Settings are not cached: every
 * read loads them from the property service. UpdateSettings stores new settings and then raises
 * SettingsChanged. An interval started in the constructor builds a settings message from the
 * current settings on each tick and queues it on the debug message service. Dispose detaches all
 * three event handlers and disposes the interval.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Timers;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.ArgusXTOnline.Communication.Services;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Services
{
    public class OnlineMonitoringService : SafeDisposable, IOnlineMonitoringService
    {
        private readonly IPropertyService _propertyService;
        private readonly IBluetoothService _bluetoothService;
        private readonly ITimeoutService _timeoutService;
        private readonly IDeviceInfo _deviceInfo;
        private readonly IDebugMessageService _debugMessageService;
        private readonly IConnectionReferenceRepository _connectionReferenceRepository;
        private readonly IBleFramework _bleFramework;
        private readonly IInterval _debugMessageInterval;

        public OnlineMonitoringService(IPropertyService propertyService,
            IBluetoothService bluetoothService,
            ITimeoutService timeoutService,
            IDeviceInfo deviceInfo,
            IDebugMessageService debugMessageService,
            ITimerFactory timerFactory,
            IConnectionReferenceRepository connectionReferenceRepository,
            IBleFramework bleFramework )
        {
            _propertyService = propertyService;
            _bluetoothService = bluetoothService;
            _timeoutService = timeoutService;
            _deviceInfo = deviceInfo;
            _debugMessageService = debugMessageService;
            _connectionReferenceRepository = connectionReferenceRepository;
            _bleFramework = bleFramework;

            // All three handlers only call RaiseStateChanged, which re-reads State instead of
            // using the event arguments; Dispose removes these subscriptions.
            _timeoutService.Received += OnTimeoutReceived;
            _bleFramework.EnvironmentChanged += BleFrameworkOnEnvironmentChanged;
            _bluetoothService.ConnectionTargetChanged += BluetoothServiceOnConnectionTargetChanged;

            // The interval starts at once, so settings messages are queued from construction on,
            // even before anyone subscribes to this service.
            _debugMessageInterval = timerFactory.NewInterval(Spec.CYCLIC_SEND_ARGUSXT_SETTINGS_INTERVAL,
                OnSendDebugMessage);
            _debugMessageInterval.Start();
        }

        private void BluetoothServiceOnConnectionTargetChanged(object sender, ConnectionStateEventArgs e)
        {
            RaiseStateChanged();
        }

        private void BleFrameworkOnEnvironmentChanged(object sender, EventArgs e)
        {
            RaiseStateChanged();
        }

        public event EventHandler<MonitoringStateEventArgs> StateChanged;

        public event EventHandler<MonitoringSettingsEventArgs> SettingsChanged;

        public MonitoringState State
        {
            get
            {
                // Only the first connection is considered; any further connections are ignored.
                var connection = _connectionReferenceRepository.Connections.FirstOrDefault();
                // Virtual devices skip the connection check. A physical device with no connection,
                // or whose connection target is not IConnected, gives DEVICE_DISCONNECTED.
                if (_deviceInfo.DeviceType != DeviceType.Virtual &&
                    (connection == null || !(connection.Target is IConnected)))
                    return MonitoringState.DEVICE_DISCONNECTED;

                // Both conditions are needed: no timeout and monitoring enabled gives
                // MONITORING_ACTIVE, and either one failing gives DEVICE_CONNECTED.
                return _timeoutService.State != TimeoutState.TIMEOUT && Settings.IsMonitoringEnabled
                    ? MonitoringState.MONITORING_ACTIVE
                    : MonitoringState.DEVICE_CONNECTED;
            }
        }

        /// <summary>
        /// Each access calls the property service again, so two reads may return different objects.
        /// </summary>
        public OnlineMonitoringSettings Settings => _propertyService.LoadOnlineMonitoringSettings();

        public async Task UpdateSettings(OnlineMonitoringSettings settings)
        {
            // SettingsChanged fires only after the store completes, and does not fire if the store
            // throws. Because of ConfigureAwait(false), handlers may run off the caller's context.
            await _propertyService.StoreOnlineMonitoringSettings(settings).ConfigureAwait(false);

            SettingsChanged?.Invoke(this, new MonitoringSettingsEventArgs(settings));
        }

        protected override void Dispose(bool disposing)
        {
            // The disposing flag is not checked, so this cleanup runs the same way on either path.
            _timeoutService.Received -= OnTimeoutReceived;
            _bleFramework.EnvironmentChanged -= BleFrameworkOnEnvironmentChanged;
            _bluetoothService.ConnectionTargetChanged -= BluetoothServiceOnConnectionTargetChanged;
            _debugMessageInterval.Dispose();
        }

        private void OnTimeoutReceived(object sender, TimeoutEventArgs e)
        {
            RaiseStateChanged();
        }

        private void RaiseStateChanged()
        {
            // The state is computed when the event is raised, so subscribers get the current
            // value.
            StateChanged?.Invoke(this, new MonitoringStateEventArgs(State));
        }

        /// <summary>
        /// Adapts the interval's Task-returning callback: the token is ignored and the work runs
        /// synchronously.
        /// </summary>
        private Task OnSendDebugMessage(CancellationToken arg)
        {
            EnqueueDebugMessage();
            return Task.CompletedTask;
        }

        private void EnqueueDebugMessage()
        {
            var settings = Settings;
            // The dwelling time is narrowed to ushort by an explicit cast. The other fields are
            // passed as they are stored.
            var settingsMessage = new ArgusXTSettingsMessage(
                settings.ThresholdShutterPosition,
                settings.DeviationThrowingWidth,
                (ushort)settings.DeviationDwellingTime,
                settings.RadiusEvaluationReferences,
                settings.PT1FilterStep,
                settings.IsLaneOptionActive,
                settings.IsSpreadingTableOptionActive);
            _debugMessageService.Enqueue(settingsMessage);
        }
    }
}
