using Selviria.IoM.AppFramework.BLE.Configuration;
using Selviria.IoM.AppFramework.BLE.Discovery;
using Selviria.IoM.AppFramework.BLE.Hardware.ThreadAware;
using Selviria.IoM.AppFramework.BLE.Precondition.Bluetooth;
using Selviria.IoM.AppFramework.Core.Configuration;
using Android.App;
using Android.Bluetooth.LE;
using Android.Companion;
using Android.Content;
using Android.Runtime;
using Android.OS;
using Java.Lang;
using Java.Util.Regex;
using P = Plugin.BLE.Android;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Selviria.IoM.AppFramework.Core.Threading;
using Xamarin.Essentials;

namespace Selviria.IoM.AppFramework.BLE.Android.Discovery
{
    /// <summary>
    /// A peripheral discovery that uses the companion device pairing mechanism added in Android 8.
    /// </summary>
    sealed class CompanionDevicePairingPeripheralDiscovery : IBlePeripheralDiscovery
    {
        /// <summary>
        /// Receives the companion device manager's association outcome and forwards it to the
        /// owning discovery's pending task.
        /// </summary>
        sealed class Callback : CompanionDeviceManager.Callback
        { 
            /// <summary>
            /// The associated peripheral discovery this callback is registered upon
            /// </summary>
            private readonly CompanionDevicePairingPeripheralDiscovery peripheralDiscovery;

            /// <summary>
            /// Initializes a new instance of this type.
            /// </summary>
            /// <param name="peripheralDiscovery">The peripheral discovery to start from</param>
            public Callback(CompanionDevicePairingPeripheralDiscovery peripheralDiscovery)
            {
                this.peripheralDiscovery = peripheralDiscovery;
            }

            /// <inheritdoc />
            public override void OnDeviceFound(IntentSender chooserLauncher)
            {
                // A result may already be set by timeout, cancellation or an earlier failure;
                // launching the chooser then would show UI whose outcome no caller awaits.
                if (peripheralDiscovery.completionSource!.Task.IsCompleted)
                    return;

                // Once the chooser is shown the timeout must no longer cancel the task, so the
                // user can take as long as needed to pick a device; the result arrives through
                // HandleResult instead.
                peripheralDiscovery.cancellationRegistration.Dispose();
                // The request code lets the activity's result handler route the chooser's result
                // back to HandleResult.
                Platform.CurrentActivity!.StartIntentSenderForResult(chooserLauncher, CompanionDevicePairingPeripheralDiscovery.SELECT_DEVICE_REQUEST_CODE, null, 0, 0, 0);
            }

            /// <inheritdoc />
            public override void OnFailure(ICharSequence? error)
            {
                // TrySetResult is used because the task may already be completed or canceled; a
                // failure after that is ignored.
                peripheralDiscovery.completionSource?.TrySetResult(new NoPeripheralFound(NoPeripheralFound.Detail.Error));
            }
        }

        /// <summary>
        /// Activity request code used to recognise the companion chooser result; it must match the
        /// value the result-handling activity checks.
        /// </summary>
        public const int SELECT_DEVICE_REQUEST_CODE = 5983;
        private readonly IBluetoothLE bluetoothService;
        private readonly IBluetoothAvailabilityService bluetoothAvailabilityService;
        private readonly IBlePeripheralCollection peripherals;
        private readonly IBleConfigurationSection configuration;

        /// <summary>
        /// Holds the pending discovery; each new discovery replaces it, so only the most recent
        /// request receives results.
        /// </summary>
        private TaskCompletionSource<DiscoveryResult>? completionSource;
        private CancellationTokenRegistration cancellationRegistration;

        /// <summary>
        /// Gets the <see cref="CompanionDeviceManager"/> service object.
        /// </summary>
        private CompanionDeviceManager? DeviceManager => ResolveManager(Platform.CurrentActivity);

        /// <summary>
        /// Initializes a new instance of this type.
        /// </summary>
        /// <param name="bluetoothService">The bluetooth service providing access to peripheral discovery implementation</param>
        /// <param name="bluetoothAvailabilityService">The service used for bluetooth availability checking</param>
        /// <param name="peripherals">The peripheral collection for wrapping found peripherals</param>
        /// <param name="configurationCollection">The configuration collection containing the BLE configuration</param>
        public CompanionDevicePairingPeripheralDiscovery(IBluetoothLE bluetoothService, IBluetoothAvailabilityService bluetoothAvailabilityService, IBlePeripheralCollection peripherals, IConfigurationCollection configurationCollection)
        {
            this.bluetoothService = bluetoothService;
            this.bluetoothAvailabilityService = bluetoothAvailabilityService;
            this.peripherals = peripherals;
            configuration = configurationCollection.GetSection<IBleConfigurationSection>();
            // Registers this instance globally so activity results and disconnect notifications
            // can reach it; the last constructed instance wins.
            CompanionDevicePairing.DiscoveryInstance = this;
        }

        /// <inheritdoc />
        public Task<DiscoveryResult> FindPeripheral(CancellationToken cancellationToken = default)
        {
            AssociationRequest request = CreateAnyDeviceAssociationRequest();
            return DoFindPeripheral(request, cancellationToken);
        }

        /// <inheritdoc />
        public Task<DiscoveryResult> FindPeripheral(IBlePeripheral peripheral, CancellationToken cancellationToken = default)
        {
            AssociationRequest request = CreateSpecificDeviceAssociationRequest(peripheral);
            return DoFindPeripheral(request, cancellationToken);
        }

        /// <inheritdoc />
        public IBlePeripheral? GetKnownDevice(Guid deviceId)
        {
            var bluetoothDevices = bluetoothService.Adapter.GetSystemConnectedOrPairedDevices();
            var bluetoothDevice = bluetoothDevices.FirstOrDefault(d => d.Id == deviceId);
            if (bluetoothDevice == null)
                return null;

            return peripherals.Wrap(bluetoothDevice);
        }

        /// <summary>
        /// Notifies any registered callbacks about the event of the given peripheral getting disconnected.
        /// </summary>
        /// <param name="peripheral">The peripheral that gets disconnected</param>
        internal void NotifyDisconnect(IBlePeripheral peripheral)
        {
            // Peripherals without a native Android device are skipped, since disassociation needs
            // a MAC address.
            if (TryResolveNativeDevice(peripheral, out var bluetoothDevice))
                (DeviceManager ?? ResolveManager(Platform.AppContext))?.Disassociate(bluetoothDevice.Address);
        }

        private static bool TryResolveNativeDevice(IBlePeripheral? peripheral, out global::Android.Bluetooth.BluetoothDevice result)
        {
            // Only Plugin.BLE devices backed by an Android BluetoothDevice have an address usable
            // for companion filters and disassociation.
            if (peripheral is IBlePeripheral blePeripheral && blePeripheral.DeviceImplementation.NativeDevice is global::Android.Bluetooth.BluetoothDevice bluetoothDevice)
            {
                result = bluetoothDevice;
                return true;
            }

            result = null!;
            return false;
        }

        /// <summary>
        /// Runs the companion device pairing request for the given pairing request.
        /// Throws exceptions if there was a problem before even running the request.
        /// </summary>
        /// <param name="pairingRequest">The association request to use</param>
        /// <param name="cancellationToken">The cancellation token to cancel the pairing</param>
        /// <returns>The discovery result or a task containing the discovered peripheral if a peripheral could be found, null otherwise.</returns>
        private Task<DiscoveryResult> DoFindPeripheral(AssociationRequest pairingRequest, CancellationToken cancellationToken = default)
        {
            // Get companion device manager
            var manager = DeviceManager;
            if (manager == null)
                throw new NotSupportedException("The companion device pairing is only available for devices running Android 8 or higher");

            // Check bluetooth state
            if (!bluetoothAvailabilityService.IsEnabled)
                throw new InvalidOperationException("Bluetooth low energy is not enabled");

            // Prepare callbacks and cancellation tokens
            var tcs = completionSource = new TaskCompletionSource<DiscoveryResult>();

            // A synchronous failure of Associate still yields a completed task with an error
            // result rather than an exception to the caller.
            try
            {
                manager.Associate(pairingRequest, new Callback(this), null);
            }
            catch
            {
#pragma warning disable VSTHRD103 // Using the sync method keeps the notification order intact
                completionSource.TrySetResult(new NoPeripheralFound(NoPeripheralFound.Detail.Error));
#pragma warning restore VSTHRD103
            }

            // Linking lets either the caller's token or the configured timeout cancel the
            // discovery, whichever comes first.
            var timeoutCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            timeoutCancellationTokenSource.CancelAfter(configuration.DiscoveryTimeout);
            // The registration is stored so OnDeviceFound can drop the timeout once the chooser
            // appears; if Associate already failed, TrySetCanceled has no effect.
            cancellationRegistration = timeoutCancellationTokenSource.Token.Register(() => tcs.TrySetCanceled());
            return tcs.Task;
        }

        /// <summary>
        /// Resolves the companion device manager from the given context.
        /// </summary>
        /// <param name="context">The context to resolve the companion device manager from</param>
        /// <returns>The resolved manager or null if there is no manager</returns>
        private CompanionDeviceManager? ResolveManager(Context? context)
        {
            if (context == null)
                return null;
            try
            {
#pragma warning disable CS0618 // Type or member is obsolete. Used to check whether this call would succeed, so no alternative
                // Resolving by class throws ClassNotFoundException on systems without the
                // companion device API, which is how lack of support is detected.
                return context.GetSystemService(Class.FromType(typeof(CompanionDeviceManager))) as CompanionDeviceManager;
#pragma warning restore CS0618 // Type or member is obsolete
            }
            catch (ClassNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a <see cref="AssociationRequest"/> that can be used when searching for any device.
        /// </summary>
        /// <returns>The request</returns>
        private AssociationRequest CreateAnyDeviceAssociationRequest()
        {
            // The configured name pattern is converted to a Java regex, so it must use syntax
            // valid for java.util.regex.
            var pattern = Pattern.Compile(configuration.DiscoveryNamePattern!.ToString()!);
            var deviceFilter = new BluetoothLeDeviceFilter.Builder().SetNamePattern(pattern).Build();
            // Multiple-device mode lets the chooser list every matching device instead of picking
            // a single one.
            var associationRequest = new AssociationRequest.Builder().AddDeviceFilter(deviceFilter).SetSingleDevice(false).Build();
            return associationRequest;
        }

        /// <summary>
        /// Creates a <see cref="AssociationRequest"/> to use for reconnecting a known device.
        /// This works by applying a name and a MAC address filter.
        /// </summary>
        /// <param name="peripheral">The peripheral to find again</param>
        /// <returns>The request</returns>
        private AssociationRequest CreateSpecificDeviceAssociationRequest(IBlePeripheral peripheral)
        {
            BluetoothLeDeviceFilter FilterBy(Action<ScanFilter.Builder> build)
            {
                var scanFilterBuilder = new ScanFilter.Builder();
                build(scanFilterBuilder);
                var scanFilter = scanFilterBuilder.Build();
                return new BluetoothLeDeviceFilter.Builder().SetScanFilter(scanFilter).Build();
            }

            // Build a device filter match MAC address
            bool matchedMACDevice = TryResolveNativeDevice(peripheral, out var device);
            if (!matchedMACDevice)
                throw new ArgumentException("Can't discover the given peripheral as it has no association to a native device");

            // The MAC filter is what actually targets the known device.
            var macFilter = FilterBy(b => b.SetDeviceAddress(device.Address));

            // Build a further filter that uses a newly generated UUID as name
            var nameFilter = FilterBy(b => b.SetDeviceName(Guid.NewGuid().ToString()));

            // Build the whole request
            AssociationRequest request = new AssociationRequest.Builder()
                .AddDeviceFilter(macFilter)
                .AddDeviceFilter(nameFilter)
                .SetSingleDevice(true)
                .Build();

            return request;
        }

        /// <summary>
        /// Handles the given result information from the peripheral selection UI routed through the entry activity.
        /// This sets the found peripheral to trigger the awaited task to continue executing.
        /// If no peripheral was selected, null is used for the task as well.
        /// </summary>
        /// <param name="resultCode">The result returned by the compoanion select device UI</param>
        /// <param name="data">The intent data of the activity result.</param>
        internal void HandleResult(global::Android.App.Result resultCode, Intent data)
        {
            // Result codes other than Canceled and Ok leave the pending task untouched, so it can
            // only end by timeout or cancellation.
            if (resultCode == global::Android.App.Result.Canceled)
                completionSource?.TrySetResult(new NoPeripheralFound(NoPeripheralFound.Detail.Canceled));
            else if (resultCode == global::Android.App.Result.Ok)
            {
                // On Ok the companion manager supplies a BLE ScanResult under ExtraDevice, because
                // the request used BLE device filters.
                var scanResult = (ScanResult)data.GetParcelableExtra(CompanionDeviceManager.ExtraDevice)!;
                var peripheral = PeripheralFromScanResult(scanResult);
                completionSource?.TrySetResult(new PeripheralFound(peripheral));
            }
        }

        /// <summary>
        /// Converts the given scan result into a peripheral discovery result.
        /// </summary>
        /// <param name="result">The result to convert</param>
        /// <returns>The created discovery result</returns>
        private IBlePeripheral PeripheralFromScanResult(ScanResult result)
        {
            // Drill the adapter chain to find the root adapter
            IAdapter baseAdapter = bluetoothService.Adapter;
            ICompositeAdapter? compositeAdapter = null;
            // Adapters may be nested decorators; the innermost one must be the Plugin.BLE Android
            // adapter, because the device constructor needs its concrete type.
            while (baseAdapter is ICompositeAdapter currentCompositeAdapter)
            {
                baseAdapter = currentCompositeAdapter.UnderlyingAdapter;
                compositeAdapter ??= currentCompositeAdapter;
            }

            // Construct Plugin.BLE device and wrap it into the composite
            IDevice device = new P.Device((P.Adapter)baseAdapter, result.Device!, null, result.Rssi, result.ScanRecord!.GetBytes()!);
            // Only the outermost composite rewraps the device, so layers between it and the root
            // adapter do not wrap it.
            if (compositeAdapter != null)
                device = compositeAdapter.Wrap(device);

            // Wrap device again for collection-wide memoization
            return peripherals.Wrap(device);
        }
    }
}
