using System.Threading.Tasks;

using Zenvabex.API.J1939;

using Selviria.IoM.AppFramework.Core.InterfaceTemplates;

namespace Selviria.IoM.AppFramework.CAN;

/// <summary>
/// <para>Represents a service using J1939 over CAN.</para>
/// </summary>
public interface IJ1939 : IWriter<J1939Message>, IReceiver<Core.Messaging.MessageEventArgs<J1939Message>>, IDisposable
{
	/// <summary>
	/// <para>Gets the J1939 client info.</para>
	/// </summary>
	J1939ClientInfo ClientInfo { get; }

	/// <summary>
	/// <para>Subscribes to the J1939 service</para>
	/// </summary>
	/// <remarks>
	/// <para>This method must be invoked before participating on a CAN-J1939 network.</para>
	/// </remarks>
	Task Subscribe();

	/// <summary>
	/// <para>Unsubscribes from the J1939 service</para>
	/// </summary>
	/// <remarks>
	/// <para>This method must be invoked before stopping to participate on a CAN-J1939 network.</para>
	/// </remarks>
	void Unsubscribe();

	/// <summary>
	/// Occurs when the client changes its CAN address
	/// </summary>
	public event EventHandler<NameAddressEventArgs> AddressChanged;

	/// <summary>
	/// <para>Occurs after finishing the J1939 address claim procedure.</para>
	/// </summary>
	event EventHandler<AddressClaimDoneEventArgs> AddressClaimDone;

	/// <summary>
	/// Occurs when the client sends a request for an address claim of a remote node
	/// </summary>
	public event EventHandler<AddressEventArgs> GetRequestForAddressClaim;
}
