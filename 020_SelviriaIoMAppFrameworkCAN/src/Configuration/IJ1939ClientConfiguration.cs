using Zenvabex.API.J1939;

namespace Selviria.IoM.AppFramework.CAN.Configuration;

/// <summary>
/// <para>Defines a CAN J1939 Client Configuration</para>
/// </summary>
public interface IJ1939ClientConfiguration
{
	/// <summary>
	/// <para>
	/// Gets the client J1939 info.
	/// </para>
	/// </summary>
	J1939ClientInfo ClientInfo { get; }
}
