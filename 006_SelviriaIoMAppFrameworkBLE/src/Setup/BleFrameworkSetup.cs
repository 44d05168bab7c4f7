using DalroDex;

using Selviria.IoM.AppFramework.BLE.Configuration;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.Discovery;
using Selviria.IoM.AppFramework.BLE.CAN;
using Selviria.IoM.AppFramework.BLE.Filters;
using Zenvabex.Can.Filters;
using RalroRex.HardwareFilters;
using Selviria.IoM.AppFramework.BLE.Hardware;
using Selviria.IoM.AppFramework.BLE.Hardware.Driver;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Selviria.IoM.AppFramework.BLE.Hardware.ThreadAware;
using Selviria.IoM.AppFramework.BLE.Precondition.Bluetooth;
using Selviria.IoM.AppFramework.BLE.Precondition.Location;
using Selviria.IoM.AppFramework.BLE.QualitySources;
using Selviria.IoM.AppFramework.BLE.Supervision;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.IoC;
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.AppFramework.CAN.Setup;

using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;

namespace Selviria.IoM.AppFramework.BLE.Setup
{
    /// <summary>
    /// Builds on a general setup and registers the BLE, CAN and J1939 services in the container.
    /// </summary>
    public class BleFrameworkSetup : FrameworkSetup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BleFrameworkSetup"/> class.
        /// </summary>
        /// <param name="setup">Setup to copy.</param>
        public BleFrameworkSetup(FrameworkSetup setup) : base(setup)
        {
            // When copying a BLE setup, the trace and filter settings are carried over so they are
            // not lost.
            if (setup is BleFrameworkSetup ble)
            {
                BleTrace = ble.BleTrace;
                FilterConfiguration = ble.FilterConfiguration;
            }
        }

        internal BleTraceImplementation? BleTrace { get; set; }

        /// <summary>
        /// Configuration of all available filters
        /// </summary>
        public IFilterConfigurationCollection FilterConfiguration { get; protected set; }

        internal BleFrameworkSetup SetupBleSupport(IFilterConfigurationCollection filters, IBluetoothLE? bluetoothLeImplementation = null, bool enableMultiConnections = false)
        {
            IBluetoothLE ble = bluetoothLeImplementation ?? CrossBluetoothLE.Current;
            // Every Bluetooth implementation, passed in or the platform default, is wrapped to be
            // thread aware before it is registered.
            ble = new ThreadAwareBluetoothLE(Platform, ble);
            RegisterSingleton(ble);

            RegisterSingleton<IBlePeripheralCollection, BlePeripheralCollection>();

            // RAW CAN
            RegisterSingleton<IRawCan, RawCan>();

            // Bluetooth hardware access
            RegisterSingleton(ble.Adapter);
            RegisterSingleton<ICan2BtStatus, Can2BtStatus>();
            RegisterSingleton<ICan2BtStatusObserver, Can2BtStatusObserver>();

            // Connection setup
            RegisterSingleton<IConnectionReferenceFactory, ConnectionReferenceFactory>();
            RegisterSingleton<IConnectionStorage, JsonPreferencesConnectionStorage>();
            RegisterSingleton<IStateFactory, StateFactory>();
            RegisterSingleton<IStateDispatcher, StateDispatcher>();

            // Framework access
            RegisterSingleton<IBleFramework, BleFramework>();
            // Multi-connection support only decides which connection repository is registered; the
            // default allows one connection.
            if (enableMultiConnections)
            {
                RegisterSingleton<IConnectionReferenceRepository, ConnectionReferenceRepository>();
            }
            else
            {
                RegisterSingleton<IConnectionReferenceRepository, SingleConnectionReferenceRepository>();
            }

            // Configurations
            BleConfigurationSection blecs = new();
            Configuration.AddSection<IBleConfigurationSection>(blecs);

            J1939ConfigurationSection j1939Config = new();
            Configuration.AddSection<IJ1939ConfigurationSection>(j1939Config);

            // Platforms without a pairing dialog of their own scan for peripherals and need no
            // location service for it; a platform registers its own in its hook.
            RegisterSingleton<IBlePeripheralDiscovery, ScanningPeripheralDiscovery>();
            RegisterSingleton<ILocationServicesAvailabilityService, LocationServicesNotRequired>();

            // Hooks run after the configuration sections are added and before the later
            // registrations, so they can see and change both.
            Platform.Hooks.CollectionFor(GetType()).Trigger<IDependencyContainer>(this);

            // Hardware modifications
            RegisterSingleton<IConnectionIntervalConfigurator, ConnectionIntervalConfigurator>();

            // The link is the CAN driver of the bus stack, so a J1939 set up on this chain runs over
            // it. Installed before the filters are registered, so the bus stack shares them.
            this.WithCAN<BleCanDriver>();
            RegisterFactory<IBleCanDriver>(container => (IBleCanDriver)container.Resolve<Zenvabex.Can.ICanDriver>());

            // Filtering
            FilterConfiguration = filters;
            RegisterSingleton(FilterConfiguration);
            RegisterSingleton<IFilterController, BleFilterController>();

            // Quality
            RegisterSingleton<IConnectionQualityMonitor, ConnectionQualityMonitor>();

            // Bluetooth availability
            RegisterSingleton<IBluetoothAvailabilityService, BluetoothAvailabilityService>();

            // BLE tracing
            BleTrace = new BleTraceImplementation(Log);
            // Tracing is attached to the plugin here; EnableBleTracing only toggles it afterwards.
            BleTrace.RegisterAtPlugin();

            return this;
        }

        /// <summary>
        /// A J1939 of the bus stack set up on this chain follows the link: it subscribes on each
        /// connect and drops its transport sessions on each disconnect. Setups derived from this one
        /// find the subscriber already made.
        /// </summary>
        protected override void DoApply()
        {
            if (IsRegistered<Selviria.IoM.AppFramework.CAN.IJ1939>() && !IsRegistered<BleConnectionJ1939Subscriber>())
            {
                RegisterSingleton(new BleConnectionJ1939Subscriber(Resolve<IConnectionReferenceRepository>(), Resolve<Selviria.IoM.AppFramework.CAN.IJ1939>(), Resolve<Zenvabex.API.J1939.IJ1939Client>()));
            }
        }

        internal BleFrameworkSetup SetupJ1939(J1939Name name, byte address, bool withSupervision)
        {
            // FilterConfiguration is only set by SetupBleSupport, so its absence shows that BLE
            // support was not set up first.
            if (FilterConfiguration == null)
            {
                throw new InvalidOperationException("You have to call SetupBleSupport first.");
            }

            RegisterSingleton<IJ1939ClientConfiguration>(new J1939ClientConfiguration(name, address));
            
            if (withSupervision)
            {
                // The supervising variant only adds slow-message checks to the same J1939
                // implementation.
                RegisterSingleton<IJ1939, SupervisingJ1939>();
            }
            else
            {
                RegisterSingleton<IJ1939, J1939>();
            }

            // The J1939 filter is added to the collection already registered, so registered users
            // see it.
            FilterConfiguration.Add(new J1939FilterConfiguration());
            return this;
        }
    }

    public static class BleFrameworkSetupExtensions
    {
        /// <summary>
        /// Enable BLE tracing.
        /// </summary>
        public static BleFrameworkSetup EnableBleTracing(this BleFrameworkSetup setup, bool enable = true)
        {
            // Has no effect before BLE support is set up, because the trace does not exist yet.
            if (setup.BleTrace != null)
            {
                setup.BleTrace.Enabled = enable;
            }
            return setup;
        }

        public static BleFrameworkSetup WithJ1939(this BleFrameworkSetup setup, J1939Name name, byte address, bool withSupervision = false)
        {
            return setup.SetupJ1939(name, address, withSupervision);
        }
    }
}
