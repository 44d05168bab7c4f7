/*
 * Holds the BLE settings with defaults (balanced scan mode, 20 s discovery timeout, 3 s command
 * and retry timeouts, 5 retries, a SELVIRIA_ name pattern) and raises change notifications through
 * ObservableObject.SetProperty. Scan mode and the two timeouts are validated before being stored.
 * An invalid value throws ConfigurationException, leaves the old value in place and raises no
 * notification. The retry settings and name pattern are stored without validation.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Selviria.IoM.AppFramework.Core.Configuration;
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Selviria.IoM.AppFramework.BLE.Configuration
{
    /// <summary>
    /// Represents a ble component, e.g. the
    /// <see cref="Plugin.BLE.Abstractions.Contracts.IAdapter"/>'s settings inside
    /// the application wide <see cref="IConfigurationCollection"/>.
    /// </summary>
    internal sealed class BleConfigurationSection : ObservableObject, IBleConfigurationSection
    {
        private BleScanMode scanMode = BleScanMode.BALANCED;
        private TimeSpan discoveryTimeout = TimeSpan.FromSeconds(20);
        private TimeSpan commandsTimeout = TimeSpan.FromSeconds(3);
        private Regex discoveryNamePattern = DEFAULT_DISCOVERY_NAME_PATTERN;
        private TimeSpan connectionRetryTimeout = TimeSpan.FromSeconds(3);
        private int connectionRetryAmount = 5;

        /// <summary>
        /// A precompiled, final <see cref="Regex"/> pattern that matches all device names
        /// beginning with the prefix <em>SELVIRIA_</em>.
        /// </summary>
        public static readonly Regex DEFAULT_DISCOVERY_NAME_PATTERN = new Regex(@"^SELVIRIA_.+", RegexOptions.Compiled, TimeSpan.FromSeconds(100));

        /// <inheritdoc/>
        public ConnectionPriority PeripheralConnectionPriority { get; set; } = ConnectionPriority.HIGH;

        /// <inheritdoc/>
        public BleScanMode ScanMode
        {
            get => scanMode;
            set
            {
                ValidateScanMode(value);
                SetProperty(ref scanMode, value);
            }
        }

        /// <inheritdoc/>
        public TimeSpan DiscoveryTimeout
        {
            get => discoveryTimeout;
            set
            {
                ValidateNonzeroTimeout(value);
                SetProperty(ref discoveryTimeout, value);
            }
        }

        /// <inheritdoc/>
        public TimeSpan CommandsTimeout
        {
            get => commandsTimeout;
            set
            {
                ValidateNonzeroTimeout(value);
                SetProperty(ref commandsTimeout, value);
            }
        }

        /// <inheritdoc/>
        public Regex DiscoveryNamePattern
        {
            get => discoveryNamePattern;
            set => SetProperty(ref discoveryNamePattern, value);
        }

        /// <inheritdoc/>
        public TimeSpan ConnectionRetryTimeout
        {
            get => connectionRetryTimeout;
            set => SetProperty(ref connectionRetryTimeout, value);
        }

        /// <inheritdoc/>
        public int ConnectionRetryAmount
        {
            get => connectionRetryAmount;
            set => SetProperty(ref connectionRetryAmount, value);
        }

        /// <summary>
        /// Rejects values not defined in BleScanMode, such as a cast integer outside the enum, by
        /// searching the array of defined values. The ArgumentException thrown inside the try is
        /// caught by the catch below and rewrapped, so callers only see ConfigurationException with
        /// the original as its inner exception.
        /// </summary>
        private static void ValidateScanMode(BleScanMode value)
        {
            try
            {
                var scanModeType = typeof(BleScanMode);
                var values = Enum.GetValues(scanModeType);
                var valueIndex = Array.IndexOf(values, value);
                if (valueIndex == -1)
                {
                    throw new ArgumentException($"The value {value} is no valid value of enum type {scanModeType.Name}");
                }
            }
            catch (Exception exception)
            {
                throw new ConfigurationException(exception.Message, ConfigurationErrorCode.PROPERTY_VALIDATION_ERROR, exception);
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, e.g. DiscoveryTimeout, for the
        /// message; TimeSpan.Zero and negative spans are rejected.
        /// </summary>
        private static void ValidateNonzeroTimeout(TimeSpan value, [CallerMemberName] string? name = null)
        {
            if (value.Ticks <= 0)
            {
                throw new ConfigurationException($"{name} has to be a positive non-zero value", ConfigurationErrorCode.PROPERTY_VALIDATION_ERROR);
            }
        }
    }
}
