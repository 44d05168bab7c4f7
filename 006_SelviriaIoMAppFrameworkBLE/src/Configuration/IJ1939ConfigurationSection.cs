using Selviria.IoM.AppFramework.Core.Configuration;

namespace Selviria.IoM.AppFramework.BLE.Configuration;

/// <summary>
/// Represents the configuration section for J1939, defining
/// initializing properties like whether the client is permitted to change
/// the address of the Name or to deal with conflicts properly
/// and max or min accepted packets in connection mode transport protocol and many more
/// </summary>
/// <remarks>
/// Since BLE adapter mostly overflows when too many packets are filled into the radar firmware,
/// it's up to user itself to configure all values correctly,
/// so that the peripheral might have sufficient time to deal with the packets accordingly.
/// </remarks>
public interface IJ1939ConfigurationSection : IConfigurationSection
{
    /// <summary>
    /// Specifies whether the client is capable of acquiring and
    /// managing an arbitrary address.
    /// </summary> 
    /// <remarks>
    /// The name of the client is responsible for ensuring this value.
    /// It's only applicable for the client itself and must be exactly equal to the flag the client
    /// is able to broadcast within his name.
    /// </remarks>
    public bool ArbitraryAddressCapable { get; set; }
    /// <summary>
    /// Minimum number of packets accepted on the connection mode per cts.
    /// </summary>
    public byte AcceptedPacketCountPerCts { get; set; }
    /// <summary>
    /// Maximum number of packets which are supposed to be sent combined in one cts.
    /// </summary>
    public byte MaxPacketCountPerCts { get; set; }
}
