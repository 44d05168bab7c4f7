/*
 * Keeps the framework's current environment in step with Bluetooth and location availability. A
 * status event from either availability service triggers a fresh evaluation: each status is mapped
 * to a set of insufficiency objects. When both sets are empty, a sufficient environment is built
 * from the connection and discovery services; otherwise an insufficient one carries both sets.
 * Each switch deactivates the previous environment, activates the new one and then raises
 * EnvironmentChanged. Disposal deactivates the current environment and detaches from both
 * services.
 */
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.Discovery;
using Selviria.IoM.AppFramework.BLE.Env;
using Selviria.IoM.AppFramework.BLE.Precondition.Bluetooth;
using Selviria.IoM.AppFramework.BLE.Precondition.Location;
using Selviria.IoM.AppFramework.BLE.Precondition.PlatformSettings;
using Selviria.IoM.AppFramework.Core;

using Microsoft.Extensions.Logging;

using Plugin.BLE.Abstractions.Contracts;

namespace Selviria.IoM.AppFramework.BLE
{
    internal sealed class BleFramework : SafeDisposable, IBleFramework
    {
        private readonly IBluetoothAvailabilityService bluetoothAvailabilityService;
        private readonly IAdapter adapter;
        private readonly IConnectionReferenceFactory connectionReferenceFactory;
        private readonly IConnectionReferenceRepository connectionReferenceRepository;
        private readonly IBlePeripheralDiscovery discovery;
        private readonly ILocationServicesAvailabilityService locationServices;
        private readonly IPlatformSettingsService platformSettingsService;
        private readonly ILoggerFactory loggerFactory;
        private IBleFrameworkEnvironment environment;

        public IBleFrameworkEnvironment Environment
        {
            get => environment;
            set
            {
                // The comparison is by reference. Each status event builds a new environment
                // instance, so a recomputed state replaces the old one even when it is just as
                // sufficient; the check only skips reassigning the same instance.
                if (environment == value)
                {
                    return;
                }

                // The old environment is deactivated before the new one is stored and activated,
                // so two environments are never active together. Listeners of EnvironmentChanged
                // therefore already see the new environment active.
                environment.Deactivated();
                environment = value;
                environment.Activated();

                EnvironmentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler? EnvironmentChanged;

        public BleFramework(IConnectionReferenceFactory connectionReferenceFactory, IConnectionReferenceRepository connectionReferenceRepository, IBlePeripheralDiscovery discovery, IBluetoothAvailabilityService bluetoothAvailabilityService, ILocationServicesAvailabilityService locationServices, IPlatformSettingsService platformSettingsService, IBluetoothLE bleImplementation, ILoggerFactory loggerFactory)
        {
            this.connectionReferenceRepository = connectionReferenceRepository;
            this.discovery = discovery;
            this.bluetoothAvailabilityService = bluetoothAvailabilityService;
            this.locationServices = locationServices;
            this.platformSettingsService = platformSettingsService;
            this.loggerFactory = loggerFactory;
            this.connectionReferenceFactory = connectionReferenceFactory;
            this.adapter = bleImplementation.Adapter;

            this.bluetoothAvailabilityService.StatusChanged += OnBluetoothAvailabilityChanged;
            this.locationServices.StatusChanged += OnLocationAvailabilityChanged;

            // The field is set directly instead of through Environment, because the setter would
            // call Deactivated on a previous environment that does not exist yet. No
            // EnvironmentChanged is raised for this initial state.
            environment = DetermineCurrentState();
            environment.Activated();
        }

        private void OnBluetoothAvailabilityChanged(object? sender, BluetoothAvailabilityChangedEventArgs e)
        {
            Environment = DetermineCurrentState();
        }

        private void OnLocationAvailabilityChanged(object? sender, EventArgs e)
        {
            Environment = DetermineCurrentState();
        }

        private ISufficientEnvironment CreateSufficientEnvironment()
        {
            return new SufficientEnvironment(connectionReferenceFactory, connectionReferenceRepository, discovery, loggerFactory);
        }

        /// <summary>
        /// Example: Bluetooth DISABLED with location fine gives one BleDisabledInsufficiency and an
        /// empty location set, so an InsufficientEnvironment is returned. With both sets empty, a
        /// new SufficientEnvironment is returned.
        /// </summary>
        private IBleFrameworkEnvironment DetermineCurrentState()
        {
            IReadOnlyCollection<ILocationInsufficiency> locationInsufficiencies = GetLocationInsufficiencies();
            IReadOnlyCollection<IBluetoothInsufficiency> bluetoothInsufficiencies = GetBluetoothInsufficiencies();

            if (locationInsufficiencies.Count == 0 && bluetoothInsufficiencies.Count == 0)
            {
                return CreateSufficientEnvironment();
            }

            return new InsufficientEnvironment(bluetoothInsufficiencies, locationInsufficiencies);
        }

        private IReadOnlyCollection<IBluetoothInsufficiency> GetBluetoothInsufficiencies()
        {
            switch (bluetoothAvailabilityService.Status)
            {
                case BluetoothAvailability.DISABLED:
                    return new IBluetoothInsufficiency[] { new BleDisabledInsufficiency(platformSettingsService) };
                case BluetoothAvailability.UNAUTHORIZED:
                    return new IBluetoothInsufficiency[] { new BleUnauthorizedInsufficiency(platformSettingsService) };
                case BluetoothAvailability.UNAVAILABLE:
                    return new IBluetoothInsufficiency[] { new BleUnavailableInsufficiency(platformSettingsService) };
                // UNKNOWN is reported the same way as UNAVAILABLE. Any status not listed counts as
                // no Bluetooth insufficiency.
                case BluetoothAvailability.UNKNOWN:
                    return new IBluetoothInsufficiency[] { new BleUnavailableInsufficiency(platformSettingsService) };
                default:
                    return Array.Empty<IBluetoothInsufficiency>();
            }
        }

        private IReadOnlyCollection<ILocationInsufficiency> GetLocationInsufficiencies()
        {
            // Only DISABLED location services block the framework; every other status yields an
            // empty set.
            switch (locationServices.Status)
            {
                case LocationServiceAvailability.DISABLED:
                    return new ILocationInsufficiency[] { new LocationDisabledInsufficiency(platformSettingsService) };
                default:
                    return Array.Empty<ILocationInsufficiency>();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The current environment is deactivated first. Once both handlers are removed, status
            // events no longer replace the environment.
            Environment.Deactivated();
            bluetoothAvailabilityService.StatusChanged -= OnBluetoothAvailabilityChanged;
            locationServices.StatusChanged -= OnLocationAvailabilityChanged;
        }
    }
}
