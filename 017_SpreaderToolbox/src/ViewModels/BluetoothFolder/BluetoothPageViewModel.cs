/*
 * Backs the Bluetooth page, showing whether the app is connected, connecting or disconnected, plus
 * the device name, software version and diagnose text. It offers commands to connect, cancel, go
 * back and toggle the diagnose expander. UpdateBluetoothState recomputes the page state from the
 * first stored connection reference whenever the Bluetooth service or the BLE framework raises an
 * event; software version updates also arrive through property changes. A nested
 * ConnectionQualityViewModel, created in the constructor, derives a quality icon from the same
 * connection reference plus the quality monitor. OnRemovedFromViewStack must run when the page
 * leaves the stack, because it detaches every handler that the constructor and the nested model
 * attached.
 */
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Input;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.Resources;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.Features;
using SpreaderToolbox.Views.BluetoothFolder;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Selviria.IoM.AppFramework.BLE.QualitySources;

namespace SpreaderToolbox.ViewModels.BluetoothFolder
{
    public class BluetoothPageViewModel : BaseViewModel
    {
        private readonly IBluetoothService _bluetoothService;
        private readonly IConnectionReferenceRepository _connectionReferenceRepository;
        private readonly IBleFramework _bleFramework;
        private readonly IPropertyService _propertyService;
        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        /// <summary>
        /// Unknown is what the view model holds before UpdateBluetoothState first assigns a state.
        /// </summary>
        private enum ConnectState { Unknown = 0, Connected = 1, Connecting = 2, Disconnected = 3 }
        private ConnectState _state;
        private ConnectState State
        {
            get { return _state; }
            set
            {
                // SetProperty returns false when the value is unchanged, so setting the same state
                // again skips the dispatch below.
                if (!SetProperty(ref _state, value))
                    return;

                // State is set from service and framework event handlers, and also after awaits
                // with ConfigureAwait(false), which may continue off the main thread. The
                // dependent notifications and the button text are therefore dispatched to the main
                // thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    RaisePropertyChanged(nameof(isConnected));
                    RaisePropertyChanged(nameof(isDisconnected));
                    // Connecting shows BleNewConnection and Disconnected shows
                    // BleEstablishConnection. Connected and Unknown both fall through to
                    // BleCancelConnection.
                    clickConnectText = value switch
                    {
                        ConnectState.Connecting => AppResources.BleNewConnection,
                        ConnectState.Disconnected => AppResources.BleEstablishConnection,
                        _ => AppResources.BleCancelConnection
                    };
                });
            }
        }

        /// <summary>
        /// Starts with the same label that the Disconnected state sets.
        /// </summary>
        private string _clickConnectText = AppResources.BleEstablishConnection;
        
        ////  Command for connecting the device.
        public ICommand clickConnectCommand { get; }

        ////  Command for diconnecting the device.
        public ICommand cancelConnectionCommand { get; }

        ////  Command for navigating back to the previous page.
        public ICommand LeftImageCommand { get; }

        ////  Command handling the expander tap event.
        public ICommand expanderTappedCommand { get; }

        ////  Returns true if the app is connected or connecting with a Bluetooth device. Else false.
        public bool isConnected => State == ConnectState.Connected || State == ConnectState.Connecting;

        ////  Returns true if the app is disconnected from Bluetooth. Else false.
        public bool isDisconnected => State == ConnectState.Disconnected;

        ////  Gets or sets a value indicating whether there are Bluetooth devices that can be chosen.
        public bool foundSelectableDevices
        {
            get => _foundSelectableDevices;
            set => SetProperty(ref _foundSelectableDevices, value);
        }

        ////  Gets or sets the name of the connected Bluetooth device.
        public string bluetoothName
        {
            get => _bluetoothName;
            set => SetProperty(ref _bluetoothName, value);
        }

        ////  Gets or sets the software version of the connected device.
        public string softwareVersion
        {
            get => _softwareVersion;
            set => SetProperty(ref _softwareVersion, value);
        }

        ////  Gets or sets a value indicating whether troubleshooting information is present.
        public bool hasDiagnose
        {
            get => _hasDiagnose;
            set => SetProperty(ref _hasDiagnose, value);
        }

        ////  Gets or sets the troubleshooting information.
        public string diagnoseText
        {
            get => _diagnoseText;
            set => SetProperty(ref _diagnoseText, value);
        }

        ////  Gets the page title.
        public string PageTitle => AppResources.BlePagePageTitle;
    
        ////  The BLE expander rotation.
        public int bleExpanderRotation
        {
            get => _bleExpanderRotation;
            set => SetProperty(ref _bleExpanderRotation, value);
        }

        ////  The connection text.
        public string clickConnectText
        {
            get => _clickConnectText;
            set => SetProperty(ref _clickConnectText, value);
        }

        ////  The source of the expander image.
        public ImageSource expanderImage => NamedResource.Icon("icon_dropdown_klein");

        ////  The source of the info image.
        public ImageSource infoSource => NamedResource.MiscIcon("icon_hinweis");

        ////  The source of the connection image.
        public ImageSource connectionSource => NamedResource.MiscIcon("icon_verbindungsstatus");

        ////  The source of the left side image.
        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons", null, 24);

        /// <summary>
        /// Created once in the constructor and detached in OnRemovedFromViewStack.
        /// </summary>
        public ConnectionQualityViewModel connectionQualityViewModel { get; }

        ////  Fields.
        private string _diagnoseText;
        private string _bluetoothName;
        private string _softwareVersion;
        private bool _foundSelectableDevices;
        private bool _hasDiagnose;
        private int _bleExpanderRotation;

        ////  Constructor.
        public BluetoothPageViewModel(IFeatureService featureService, IPageDialogService pageDialogService, IPropertyService propertyService, INavigationStackService navigationStackService, IBluetoothService bluetoothService, IConnectionReferenceRepository connectionReferenceRepository, IBleFramework bleFramework, IConnectionQualityMonitor connectionQualityMonitor, ILoggerFactory loggerFactory, IReportService reportService) : base(pageDialogService, navigationStackService, reportService)
        {
            _propertyService = propertyService;
            _bluetoothService = bluetoothService;
            _connectionReferenceRepository = connectionReferenceRepository;
            _bleFramework = bleFramework;
            _logger = loggerFactory.CreateLogger("BLE");

            clickConnectCommand = new AsyncRelayCommand(ConnectDeviceAsync);
            cancelConnectionCommand = new AsyncRelayCommand(DisconnectDeviceAsync);
            LeftImageCommand = new AsyncRelayCommand(NavigateBack);
            // The expander command takes an int parameter, which ExpanderTapped ignores.
            expanderTappedCommand = new RelayCommand<int>(ExpanderTapped);

            // The nested model receives the same repository, service and framework instances, so
            // both view models read the same connection reference.
            connectionQualityViewModel = new ConnectionQualityViewModel(featureService, 
                connectionReferenceRepository, 
                connectionQualityMonitor,
                bluetoothService, 
                bleFramework,
                loggerFactory);

            // These three subscriptions are mirrored in OnRemovedFromViewStack. Without that
            // removal, the publishers keep a reference to this view model and keep updating it.
            _bluetoothService.PropertyChanged += BluetoothServiceOnPropertyChanged;
            _bleFramework.EnvironmentChanged += BleFrameworkOnEnvironmentChanged;
            _bluetoothService.ConnectionTargetChanged += BluetoothServiceOnConnectionTargetChanged;

            // Fills in State and the device fields immediately, rather than waiting for the first
            // event.
            UpdateBluetoothState();
        }

        private void BluetoothServiceOnConnectionTargetChanged(object sender, ConnectionStateEventArgs e)
        {
            UpdateBluetoothState();
        }

        private void BleFrameworkOnEnvironmentChanged(object sender, EventArgs e)
        {
            UpdateBluetoothState();
        }

        private void BluetoothServiceOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only SoftwareInfo changes are handled here. The version is formatted with the
            // invariant culture but no fixed decimal count, unlike the two-decimal format in
            // UpdateBluetoothState.
            if (e.PropertyName == nameof(IBluetoothService.SoftwareInfo))
            {
                softwareVersion = _bluetoothService.SoftwareInfo.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Only the first connection reference counts. Without one, State becomes Disconnected and
        /// the name, version and diagnose text keep their previous values. Otherwise the target's
        /// interface picks the state, and IDisconnecting is shown as Disconnected.
        /// </summary>
        private void UpdateBluetoothState()
        {
            var connectionReference = _connectionReferenceRepository.Connections.FirstOrDefault();
            if (connectionReference == null)
            {
                State = ConnectState.Disconnected;
                return;
            }
            
            State = connectionReference.Target switch
            {
                IConnected => ConnectState.Connected,
                IConnecting => ConnectState.Connecting,
                IDisconnected => ConnectState.Disconnected,
                IDisconnecting => ConnectState.Disconnected
            };
            // F2 with the invariant culture always gives two decimals and a point, so 1.5 becomes
            // "1.50".
            softwareVersion = _bluetoothService.SoftwareInfo.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
            bluetoothName = connectionReference.Peripheral.Name;
            diagnoseText = _bluetoothService.Diagnose;
        }
        
        /// <summary>
        /// A device that is already Connected is left alone. From any other state, including
        /// Connecting, the current attempt is cancelled and all stored connections are cleared
        /// before navigating to the page that establishes a new connection.
        /// </summary>
        private async Task ConnectDeviceAsync()
        {
            if (State == ConnectState.Connected)
                return;

            await _bluetoothService.CancelConnection().ConfigureAwait(false);
            await _connectionReferenceRepository.ClearAllConnections().ConfigureAwait(false);

            await navigationStackService.NavigateOnPlatform(nameof(BluetoothEstablishConnectionPage), parameters);
        }

        private async Task DisconnectDeviceAsync()
        {
            // Captured before cancelling, because the event handlers may change State while the
            // awaits run.
            bool wasConnecting = State == ConnectState.Connecting;

            try
            {
                await _bluetoothService.CancelConnection().ConfigureAwait(false);

                await _propertyService.StoreBleDeviceId(string.Empty).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Failures are reported, logged and swallowed, so the state step below still runs.
                ReportService.SendCrashReport(e);
                _logger.LogError(e.Message);
                _logger.LogDebug(e.StackTrace);
            }

            // A cancelled attempt restarts through ConnectDeviceAsync, which cancels again and
            // navigates to the connection page. Cancelling an established connection just forces
            // Disconnected.
            if (wasConnecting)
            {
                await ConnectDeviceAsync().ConfigureAwait(false);
            }
            else
            {
                State = ConnectState.Disconnected;
            }
        }

        private void ExpanderTapped(int o)
        {
            // Any nonzero rotation resets to 0, so the rotation alternates between 0 and 180 in
            // step with hasDiagnose.
            bleExpanderRotation = bleExpanderRotation == 0 ? 180 : 0;
            hasDiagnose = !hasDiagnose;
        }

        /// <summary>
        /// Detaches the constructor's three handlers and the nested model's handlers. Removing a
        /// handler that was never added does nothing, so this also works when the nested model
        /// skipped registration.
        /// </summary>
        public override void OnRemovedFromViewStack()
        {
            base.OnRemovedFromViewStack();

            _bluetoothService.PropertyChanged -= BluetoothServiceOnPropertyChanged;
            _bluetoothService.ConnectionTargetChanged -= BluetoothServiceOnConnectionTargetChanged;
            _bleFramework.EnvironmentChanged -= BleFrameworkOnEnvironmentChanged;
            connectionQualityViewModel.UnregisterEvents();
        }
    }

    /// <summary>
    /// Tracks connection quality for an icon. UpdateState combines the target of the first
    /// connection reference with the quality monitor's overall level into a ConnectionQualityState,
    /// and the State setter raises Icon so the image follows. Four event sources feed UpdateState.
    /// When the Bluetooth feature is unsupported, the constructor neither registers events nor
    /// updates, so State keeps its default value and the opacity drops to 0.5.
    /// </summary>
    public class ConnectionQualityViewModel : BindableBase
    {
        private const string LOGTAG = "ConnectionQuality";

        private readonly IConnectionReferenceRepository _connectionReferenceRepository;
        private readonly IConnectionQualityMonitor _qualityMonitor;
        private readonly IBluetoothService _bluetoothService;
        private readonly IBleFramework _bleFramework;
        
        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        private ConnectionQualityState _state;

        private bool _isBluetoothSupported;

        public ConnectionQualityViewModel(IFeatureService featureService,
            
            IConnectionReferenceRepository connectionReferenceRepository,
            IConnectionQualityMonitor qualityMonitor,
            IBluetoothService bluetoothService,
            IBleFramework bleFramework,
            ILoggerFactory loggerFactory)
        {
            _connectionReferenceRepository = connectionReferenceRepository;
            _qualityMonitor = qualityMonitor;
            _bluetoothService = bluetoothService;
            _bleFramework = bleFramework;
            _logger = loggerFactory.CreateLogger(this);

            // The first feature whose type is Bluetooth decides support, and the result is fixed
            // for the life of this view model.
            _isBluetoothSupported = featureService.Features.FirstOrDefault(i => i.FeatureType == FeatureType.Bluetooth).IsSupported;
            if (!_isBluetoothSupported)
                return;

            RegisterEvents();
            UpdateState();
        }

        /// <summary>
        /// Half opacity when Bluetooth is unsupported, full opacity otherwise. The value never
        /// changes after construction, so no change notification is raised for it.
        /// </summary>
        public float BluetoothButtonOpacity
        {
            get
            {
                if (!_isBluetoothSupported)
                    return 0.5f;
                
                return 1f;
            }
        }

        public ImageSource Icon => State.AsIcon(24);

        public ConnectionQualityState State
        {
            get => _state;
            set
            {
                // Unchanged values return early, so Icon is raised only on a real change.
                if (!SetProperty(ref _state, value))
                    return;

                _logger.LogDebug($"Changing to state {value}");

                RaisePropertyChanged(nameof(Icon));
            }
        }

        private void OnConnectionStateChanged(object sender, EventArgs e)
        {
            UpdateState();
        }

        private void OnConnectionQualityChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateState();
        }

        private void BleFrameworkOnEnvironmentChanged(object sender, EventArgs e)
        {
            UpdateState();
        }

        private void BluetoothServiceOnConnectionTargetChanged(object sender, ConnectionStateEventArgs e)
        {
            UpdateState();
        }

        /// <summary>
        /// Uses the same first-connection rule as the page. No reference, or a target that is
        /// neither connected nor connecting, gives DISCONNECTED, and a connecting target gives
        /// CONNECTING. Only a connected target consults the quality monitor.
        /// </summary>
        private void UpdateState()
        {
            var builder = _connectionReferenceRepository.Connections.FirstOrDefault();
            if (builder == null)
            {
                State = ConnectionQualityState.DISCONNECTED;
                return;
            }
            
            bool connected = builder.Target is IConnected;
            bool connecting = builder.Target is IConnecting;

            if (!connected)
            {
                State = connecting ? ConnectionQualityState.CONNECTING : ConnectionQualityState.DISCONNECTED;
                return;
            }
            
            // GOOD maps to GOOD, SUFFICIENT to OK and INSUFFICIENT to BAD. UNKNOWN reassigns the
            // current State, which SetProperty treats as no change, and any other level throws
            // ArgumentOutOfRangeException.
            State = _qualityMonitor.OverallQualityLevel switch
            {
                QualityLevel.GOOD => ConnectionQualityState.GOOD,
                QualityLevel.SUFFICIENT => ConnectionQualityState.OK,
                QualityLevel.INSUFFICIENT => ConnectionQualityState.BAD,
                QualityLevel.UNKNOWN => State,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        /// <summary>
        /// Each call adds one more handler per event, so call it once and pair it with
        /// UnregisterEvents. The constructor calls it only when Bluetooth is supported.
        /// </summary>
        public void RegisterEvents()
        {
            _qualityMonitor.PropertyChanged += OnConnectionQualityChanged;
            _connectionReferenceRepository.Connections.CollectionChanged += OnConnectionStateChanged;
            _bleFramework.EnvironmentChanged += BleFrameworkOnEnvironmentChanged;
            _bluetoothService.ConnectionTargetChanged += BluetoothServiceOnConnectionTargetChanged;
        }

        public void UnregisterEvents()
        {
            _qualityMonitor.PropertyChanged -= OnConnectionQualityChanged;
            _connectionReferenceRepository.Connections.CollectionChanged -= OnConnectionStateChanged;
            _bleFramework.EnvironmentChanged -= BleFrameworkOnEnvironmentChanged;
            _bluetoothService.ConnectionTargetChanged -= BluetoothServiceOnConnectionTargetChanged;
        }
    }
}
