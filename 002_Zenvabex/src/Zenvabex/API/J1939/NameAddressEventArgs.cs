using System;

namespace Zenvabex.API.J1939
{
	/// <summary>
	/// The object is used for the events containing an address and the complete name.
	/// </summary>
	public class NameAddressEventArgs : AddressEventArgs
	{
		/// <summary>
		/// The name of the J1939 client.
		/// </summary>
		public J1939Name Name { get; private set; }

		/// <param name="name">The complete client name.</param>
		/// <param name="address">The source address that is used for J1939 messages.</param>
		public NameAddressEventArgs(J1939Name name, byte address) : base(address)
		{
			// Name is required; the address check is left to the base class.
			if (name == null)
				throw new ArgumentNullException(nameof(name));
			
			Name = name;
		}
	}
}
