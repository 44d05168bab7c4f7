/*
 * Transfers a product set to a spreader reached through a CAN-to-Bluetooth adapter, and keeps a
 * rolling diagnose text for display and crash reports. The constructor subscribes to environment,
 * error, adapter-status and quality events, and each of these appends to Diagnose through
 * AddDiagnoseToLog. It also creates a ConnectionObservable whose five callbacks all re-raise
 * ConnectionTargetChanged. TransferProducts runs in a fixed order: wait for the spreader's bus
 * address and a BLE connection, compare disc types, write the primary product and then each
 * additional one, and activate slot 32. Dispose stops observing and starts tearing down every
 * connection without awaiting it.
 */
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Zenvabex.API.J1939;
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.Env;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Selviria.IoM.AppFramework.BLE.QualitySources;
using Selviria.IoM.AppFramework.CAN;
using Selviria.IoM.AppFramework.CAN.Configuration;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.ErrorHandling;
using Selviria.IoM.ProductDatabase;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Models;
using Xamarin.Essentials;
using IProductSet = SpreaderToolbox.ProductDatabase.Models.IProductSet;

namespace SpreaderToolbox.Services.System
{
    public class BluetoothService : IBluetoothService, INotifyPropertyChanged, IDisposable, IConnectionObserver
    {
        public const string LOGTAG = "Bluetooth";

        /// <summary>
        /// J1939 address the spreader must have on the bus; the X2 format shows it as A0 in the
        /// diagnose message.
        /// </summary>
        private const byte KNOWN_SPREADER_ADDRESS = 160;


        private readonly IConnectionReferenceRepository _connectionReferenceRepository;

        private readonly IBleFramework _bleFramework;

        private readonly IConnectionQualityMonitor _connectionQualityMonitor;

        private readonly IJ1939 _j1939;

        private readonly IJ1939NetworkManager _j1939NetworkManager;

        private readonly IErrorProviderService _errorProviderService;

        private readonly IProductDatabaseService _productDbService;

        private readonly ILogger _logger;

        /// <summary>
        /// Created last in the constructor with this instance as observer, so the
        /// IConnectionObserver callbacks below are driven by it; it is disposed in Dispose.
        /// </summary>
        private readonly ConnectionObservable connectionObservable;

        private readonly IReportService reportService;

        /// <summary>
        /// Raised for every observed connection state change, and when a sufficient BLE environment
        /// appears while a connection already exists.
        /// </summary>
        public event EventHandler<ConnectionStateEventArgs> ConnectionTargetChanged;

        public BluetoothService(
            IConnectionReferenceRepository connectionReferenceRepository,
            IJ1939 iJ1939,
            IJ1939NetworkManager j1939NetworkManager,
            ICan2BtStatus can2BtStatus,
            IConfigurationCollection configurationCollection,
            ILoggerFactory loggerFactory,
            IErrorProviderService errorProviderService,
            IProductDatabaseService productDbService,
            IConnectionQualityMonitor connectionQualityMonitor,
            IBleFramework bleFramework,
            IReportService reportService)
        {
            _connectionReferenceRepository = connectionReferenceRepository;

            _j1939 = iJ1939;
            _j1939NetworkManager = j1939NetworkManager;
            _errorProviderService = errorProviderService;
            Can2BtStatus = can2BtStatus;
            _productDbService = productDbService;
            _connectionQualityMonitor = connectionQualityMonitor;
            _bleFramework = bleFramework;
            this.reportService = reportService;
            _logger = loggerFactory.CreateLogger(LOGTAG);
            IJ1939ConfigurationSection c = configurationCollection.GetSection<IJ1939ConfigurationSection>();

            // Attaches the four handlers that feed Diagnose before the connection observable is
            // created.
            RegisterListeners();

            connectionObservable = new ConnectionObservable(connectionReferenceRepository, this);
        }


        /// <summary>
        /// BLE Software Version
        /// </summary>
        public double SoftwareInfo { get; set; }

        public ICan2BtStatus Can2BtStatus { get; }

        /// <summary>
        /// Timestamped log text capped at 10000 characters by AddDiagnoseToLog and changed only on
        /// the main thread; it stays null until the first entry.
        /// </summary>
        public string Diagnose { get; set; }

       private void RegisterListeners()
       {
           _bleFramework.EnvironmentChanged += BleEnvironmentChanged;
            _errorProviderService.ErrorOccurred += ErrorProviderServiceOnErrorOccoured;
            Can2BtStatus.PropertyChanged += Can2BtStatusOnPropertyChanged;
            _connectionQualityMonitor.PropertyChanged += ConnectionQualityMonitorOnPropertyChanged;
        }

        /// <summary>
        /// Ends each known connection according to its state: disconnected ones give an already
        /// completed task, and disconnecting ones are only waited for. Completes when all of them
        /// have settled.
        /// </summary>
        public async Task CancelConnection()
        {
            var cleanUp = new List<Task>();

            foreach (var item in _connectionReferenceRepository.Connections)
            {
                var future = item.For(
                    disconnected => Task.CompletedTask,
                    connecting => connecting.Abort(ConnectTransitionOptions.BY_USER),
                    connected => connected.Disconnect(ConnectTransitionOptions.BY_USER),
                    disconnecting => disconnecting.WaitForDisconnected());

                cleanUp.Add(future);
            }

            // WhenAll waits for every transition, and faults if any one of them faults.
            await Task.WhenAll(cleanUp).ConfigureAwait(false);
        }

        /// <summary>
        /// Precondition for TransferProducts: true only when the spreader address is on the bus and
        /// the BLE framework reports a connection. A missing product database service returns false
        /// without a diagnose entry.
        /// </summary>
        private async Task<bool> EnsureSpreaderFound()
        {
            if (_productDbService == null)
            {
                return false;
            }

            if (_j1939NetworkManager.BusClients.All(info => info.Address != KNOWN_SPREADER_ADDRESS))
            {
                // When the address is not listed, subscribes to J1939 and allows 1.5 seconds for
                // BusClients to fill before checking once more.
                _j1939.Subscribe();

                await Task.Delay(1500).ConfigureAwait(false);

                if (_j1939NetworkManager.BusClients.All(info => info.Address != KNOWN_SPREADER_ADDRESS))
                {
                    AddDiagnoseToLog($"Failed to set spread settings: Spreader with address {KNOWN_SPREADER_ADDRESS:X2} not found");

                    return false;
                }
            }

            var dt = DateTime.Now;

            // Polls every 500 ms and checks the elapsed time after each delay, so it gives up at
            // the first poll past 10 seconds, about the 21st at 10.5 s.
            while (!_bleFramework.TryGetFirstConnection(out var _))
            {
                await Task.Delay(500).ConfigureAwait(false);

                if ((DateTime.Now - dt) > TimeSpan.FromSeconds(10))
                {
                    AddDiagnoseToLog("Failed to set spread settings: J1939 is not ready after 10 seconds");

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the spreader is reachable, the disc types do not conflict, and
        /// all writes and the activation complete. Exceptions from the type check or the writes are
        /// logged, sent as crash reports with Diagnose attached, and turned into false.
        /// </summary>
        public async Task<bool> TransferProducts(IProductSet products, CancellationToken cancellationToken = default)
        {
            if (!await EnsureSpreaderFound().ConfigureAwait(false))
            {
                return false;
            }

            try
            {
                // The inner catch gives type-check failures their own message, so the diagnose
                // text shows which stage failed.
                try
                {
                    if (!(await AssertCorrectSpreaderType(products)))
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    AddDiagnoseToLog("Failed to determine spreader type: " + ex.Message);
                    reportService.SendCrashReport(ex, DiagnoseToErrorAttachmentLog());
                    return false;
                }

                // The primary product is written first, then the additional ones in enumeration
                // order. A cancelled token surfaces as an exception caught below.
                await _productDbService.SetProduct(products.Primary, cancellationToken).ConfigureAwait(false);

                foreach (var additional in products.Additional)
                {
                    await _productDbService.SetProduct(additional, cancellationToken).ConfigureAwait(false);
                }

                // This is the same slot number TryReadDiscTypeProperty reads the disc type from.
                await _productDbService.ActivateProduct(32, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                AddDiagnoseToLog("Failed to set spread settings: " + e.Message);

                reportService.SendCrashReport(e, DiagnoseToErrorAttachmentLog());

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false only when both disc types are known and map to different BLE spreader
        /// types. If the spreader value can't be read, or the product set lacks a disc type, the
        /// transfer proceeds.
        /// </summary>
        private async Task<bool> AssertCorrectSpreaderType(IProductSet products)
        {
            ReadOnlyMemory<byte>? spreaderDiscType = await TryReadDiscTypeProperty().ConfigureAwait(false);

            if (spreaderDiscType == null)
            {
                return true;
            }

            if (!products.TryGetProperty(ProductPropertyKeys.DISC_TYPE.Key, out var productDiscTypeProperty))
            {
                return true;
            }

            // Only the first byte of each value is used, so two different disc numbers pass when
            // ToBleSpreaderType maps them to the same type.
            var productDiscType = productDiscTypeProperty.Value.Span[0];

            // Tracked before the comparison, so mismatching transfers are counted too.
            this.reportService.TrackAnalyticsEvent("SendSettingBLE", new Dictionary<string, string>{{ "Platform", $"{DeviceInfo.Platform} {DeviceInfo.Version} {DeviceInfo.VersionString}"}, {"DiscNr", $"{productDiscType}"}});

            var spreaderType = spreaderDiscType.Value.Span[0].ToBleSpreaderType();

            var productType = productDiscType.ToBleSpreaderType();

            if (spreaderType != productType)
            {
                AddDiagnoseToLog($"Failed to set spread settings: Spreader types don't match. Expected {productType} ({productDiscType}) but was {spreaderType} ({spreaderDiscType.Value.Span[0]})");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Any exception from the read becomes null, which makes AssertCorrectSpreaderType skip the
        /// check instead of failing the transfer.
        /// </summary>
        private async Task<ReadOnlyMemory<byte>?> TryReadDiscTypeProperty()
        {
            try
            {
                return await _productDbService.GetProductProperty(32, ProductPropertyKeys.DISC_TYPE.Key);
            }
            catch
            {
                return null;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name only when it is omitted; the calls in this class pass
        /// nameof explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "PropertyChanged needs to be implemented")]
        private void ConnectionQualityMonitorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AddDiagnoseToLog("Current connection quality is " + _connectionQualityMonitor.OverallQualityLevel.ToString());
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "PropertyChanged needs to be implemented")]
        private void Can2BtStatusOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The status line is logged only when the connection interval changes, but
            // SoftwareInfo is refreshed on every status property change.
            if (e?.PropertyName == nameof(Can2BtStatus.ActualConnectionInterval))
            {
                AddDiagnoseToLog($"CAN2BT Status: Connection interval {Can2BtStatus.ActualConnectionInterval}, RSSI {Can2BtStatus.AdapterRawRssi}, Firmware BLE {Can2BtStatus.FirmwareVersionBle} STM {Can2BtStatus.FirmwareVersionStm}");
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
                SoftwareInfo = Can2BtStatus.FirmwareVersionBle;

                OnPropertyChanged(nameof(SoftwareInfo));

                // Re-announces Diagnose without changing it; a null value means nothing has been
                // logged yet.
                if (Diagnose != null)
                {
                    OnPropertyChanged(nameof(Diagnose));
                }
            });
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "PropertyChanged needs to be implemented")]
        private void ErrorProviderServiceOnErrorOccoured(object sender, ErrorEventArgs e)
        {
           AddDiagnoseToLog("CAN Stack had error: " + e.Exception.Message);

           // SendCrashReport receives a null attachment while Diagnose is still empty or
           // whitespace.
           reportService.SendCrashReport(e?.Exception, DiagnoseToErrorAttachmentLog());
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "PropertyChanged needs to be implemented")]
        private void BleEnvironmentChanged(object sender, EventArgs e)
        {
            // Logs the concrete class name of whatever environment object the framework now holds.
            AddDiagnoseToLog("Precondition status changed to " + _bleFramework.Environment.GetType().Name);

            // Only a sufficient environment leads to follow-up; other environment states are just
            // logged.
            if (!(_bleFramework.Environment is ISufficientEnvironment sufficientEnvironment))
            {
                return;
            }

            // With an existing connection, subscribers are told about it; otherwise restoring from
            // cache is started without being awaited.
            var connectionReference = _connectionReferenceRepository.Connections.FirstOrDefault();

            if (connectionReference != null)
            {
                RaiseConnectionTargetChanged(connectionReference);
                return;
            }

            sufficientEnvironment.RestoreConnectionsFromCache().Ignore();
        }

        private void AddDiagnoseToLog(string log)
        {
            // Each entry is a sortable "u" timestamp line, then the message, then a blank line.
            var line = $"{DateTime.Now:u}:\r\n{log}\r\n\r\n";

            _logger.LogInformation(log);

            // The logger call runs at once on the caller's thread. Appending and trimming are
            // posted to the main thread, so updates from background threads run one at a time
            // there.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Diagnose = (Diagnose ?? string.Empty) + line;

                var length = Diagnose.Length;

                // Keeps only the last 10000 characters: at 10250 characters the first 250 are
                // removed, which can cut an entry in the middle.
                if (length > 10000)
                {
                    Diagnose = Diagnose.Remove(0, length - 10000);
                }

                OnPropertyChanged(nameof(Diagnose));
            });
        }

        /// <summary>
        /// Wraps the current Diagnose text as a crash report attachment, named BluetoothService.txt
        /// unless a filename is given. Returns null when there is nothing to attach.
        /// </summary>
        private ErrorAttachmentLog DiagnoseToErrorAttachmentLog(string filename = null)
        {
            if (string.IsNullOrWhiteSpace(Diagnose))
            {
                return null;
            }

            if (filename == null)
            {
                filename = "BluetoothService.txt";
            }

            return ErrorAttachmentLog.AttachmentWithText(Diagnose, filename);
        }

       /// <summary>
       /// Disposes the observable, then starts CancelConnection without waiting, so Dispose returns
       /// before the connections have closed.
       /// </summary>
       public void Dispose()
       {
           connectionObservable.Dispose();

           CancelConnection().Ignore();
       }

       /// <summary>
       /// All five observer callbacks only forward the reference; subscribers read the state from
       /// its Target in the event args.
       /// </summary>
       public void OnConnected(IConnectionReference reference, IConnected connected)
       {
           RaiseConnectionTargetChanged(reference);
       }

       public void OnConnecting(IConnectionReference reference, IConnecting connecting)
       {
           RaiseConnectionTargetChanged(reference);
       }

       public void OnDisconnecting(IConnectionReference reference, IDisconnecting disconnecting)
       {
           RaiseConnectionTargetChanged(reference);
       }

       public void OnDisconnected(IConnectionReference reference, IDisconnected disconnected)
       {
           RaiseConnectionTargetChanged(reference);
       }

       public void OnDestroyed(IConnectionReference reference)
       {
           RaiseConnectionTargetChanged(reference);
       }

       private void RaiseConnectionTargetChanged(IConnectionReference reference)
       {
           // The connection reference, not this service, is passed as the event sender.
           ConnectionTargetChanged?.Invoke(reference, new ConnectionStateEventArgs(reference.Target));
       }
   }
}
