using System.ComponentModel;

using Selviria.IoM.AppFramework.Core.Configuration;

namespace Selviria.IoM.AppFramework.CAN.Configuration;

/// <summary>
/// <para>Defines a J1939 Configuration Section.</para>
/// </summary>
public interface IJ1939ConfigurationSection : IConfigurationSection, INotifyPropertyChanged
{
	/// <summary>
	/// <para>Gets or sets a value indicating whether the client is able to accept messages directed to a global client address.</para>
	/// </summary>
	/// <remarks>
	/// <para>This property is ignored if the client claims an arbitrary address.</para>
	/// </remarks>
	bool ArbitraryAddressCapable { get; set; }

	/// <summary>
	/// <para>Gets or sets the amount of packets that will be accepted per CTS message.</para>
	/// </summary>
	byte AcceptedPacketCountPerCts { get; set; }

	/// <summary>
	/// <para>Gets or sets the maximum amount of packets per CTS message that can be accepted.</para>
	/// </summary>
	byte MaxPacketCountPerCts { get; set; }
}
