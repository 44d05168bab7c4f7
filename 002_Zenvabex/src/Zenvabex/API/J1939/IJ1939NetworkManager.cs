using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zenvabex.API.J1939
{
    /// <summary>
    /// This is the basic J1939 network management used for PDU1 and PDU2 messages.
    /// Subscribes to the network, evaluates attached clients and give's access to J1939 service messages.
    /// </summary>
	public interface IJ1939NetworkManager: IDisposable
    {
		/// <summary>
		/// Is raised after address claim on J1939.
		/// </summary>
		event EventHandler<AddressClaimDoneEventArgs> AddressClaimDone;

		/// <summary>
		/// Is raised after address caliming process was done.
		/// </summary>
		event EventHandler<NameAddressEventArgs> AddressClaimed;

		/// <summary>
		/// Is raised when a address conflict is detected. Normally these client is loss arbitration.
		/// </summary>
		event EventHandler<AddressEventArgs> AddressConflict;

		/// <summary>
		/// Is raised when the address has been changed by any request.
		/// </summary>
		event EventHandler<NameAddressEventArgs> ClientAddressChanged;

		/// <summary>
		/// Is raised when a request for address claim is receiving.
		/// </summary>
		event EventHandler<AddressEventArgs> RequestForAddressClaim;

		/// <summary>
		/// A list with all clients which address we were able to evaluate after the last address claim.
		/// Each call of SubscribeAsync() will reset this list. If this value is null we are not done
		/// with the last subscription.
		/// </summary>
		List<J1939ClientInfo> BusClients { get; }

		/// <summary>
		/// The client information of this client. Address and complete name.
		/// </summary>
		J1939ClientInfo ClientInfo { get; }

		/// <summary>
		/// Shows if we are waiting for the timeout of a currently ongoing address claim process.
		/// </summary>
		bool IsAddressClaimPending { get; }

		/// <summary>
		/// Indicates if currently a subscription is done.
		/// </summary>
		bool IsSubscribed { get; }

		/// <summary>
		/// Sends a request for address claim request. If an address claim is pending for an 
		/// existing ECU the AddressClaimMutex will be returned uninfluenced. If you wish that
		/// the AddressClaimMutex will be invalidated, then all clients have to claim a new address.
		/// </summary>
		/// <param name="force">Force all devices to claim a new address.</param>
		Task SendRequestForAddressClaimAsync(bool force);

		/// <summary>
		/// Sets the J1939 client address information and starts the address claim process. It can ecit 
		/// with a timeout exception. In case of an exception the WorkflowMutex is throwing away. 
		/// A new AddressMutex is created and returned after succesfully completing the AddressClaimAsync
		/// process. AddressClaimAsync is only sending the address claim request and goes to idle period.
		/// With this async request we are requesting all connected MCs. Client information must have been 
		/// registered before calling this service!
		/// </summary>
		/// <param name="clientInfo">MySystemInformation</param>
		Task<bool> SetClientInfoAsync(J1939ClientInfo clientInfo);

		/// <summary>
		/// Is used to subscribe to the J1939 network through the claim address procedure.
		/// During address claim we are waiting until the busLoadFactor (max 250ms (J1939/81 measured according to GNU-GPL2))
		/// we are doing the timeout. Implementation is according to J1939/81. (If no address conflict is 
		/// occured we can hopefully go on sending data.)
		/// </summary>
		/// <param name="name">Your own J1939 system information.</param>
		/// <param name="initialAddress">Your initial address. (Normally shall be 254. This address is only used if bat configured.)</param>
		/// <exception cref="J1939ArgumentException">Thrown when the instantiated PGN types are not providing the expected J1939 messages expected during address claim process.</exception>
		Task SubscribeAsync(J1939Name name, byte initialAddress);

		/// <summary>
		/// Unsubscribes the clients and resets the registered addresses.
		/// </summary>
		void Unsubscribe();
	}
}
