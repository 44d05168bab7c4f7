using System.Text.RegularExpressions;
using Selviria.IoM.AppFramework.Core.Configuration;

namespace Selviria.IoM.AppFramework.BLE.Configuration;

/// <summary>
/// Represents the BLE configuration section in the application configuration, containing
/// settings and properties that control BLE scanning and connection behaviors.
/// <para>
/// The values saved in this persistable class, are used to influence how BlE framework
/// deals with certain environmental stuff like permissions or setting radar etc.
/// </para>
/// </summary>
public interface IBleConfigurationSection : IConfigurationSection
{
    /// <summary>
    /// Indicates the type of BLE scanning operation.
    /// </summary>
    public BleScanMode ScanMode { get; set; }

    /// <summary>
    /// The amount of time the scan process should be running in order to discover BlE peripherals.
    /// </summary>
    public TimeSpan DiscoveryTimeout { get; set; }

    /// <summary>
    /// How long commands are supposed to await their response before timeout (e.g. writing to "Can"-characteristics)
    /// </summary>
    public TimeSpan CommandsTimeout { get; set; }

    /// <summary>
    /// A regular expression pattern used to match peripheral names during the discovery process.
    /// Advertisements from discovered devices are processed and the first one with finally found name matching is taken.
    /// </summary>
    public Regex DiscoveryNamePattern { get; set; }

    /// <summary>
    /// Defines the priority used for connecting to a BLE peripheral.
    /// </summary>
    public ConnectionPriority PeripheralConnectionPriority { get; set; }

    /// <summary>
    /// Interval of time to wait before attempting to reconnect to a previously connected peripheral
    /// if the initial connection attempt times out due to some error
    /// </summary>
    public TimeSpan ConnectionRetryTimeout { get; set; }

    /// <summary>
    /// The number of attempts to reconnect after the first connection timed out due to any error
    /// </summary>
    public int ConnectionRetryAmount { get; set; }
}
