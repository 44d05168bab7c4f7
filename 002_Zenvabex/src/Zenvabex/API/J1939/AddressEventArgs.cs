using System;

namespace Zenvabex.API.J1939
{
	/// <summary>
	/// The object is used for the events only containing an address.
	/// </summary>
	public class AddressEventArgs : EventArgs
	{
		/// <summary>
		/// The source address used for J1939 messages.
		/// </summary>
		public byte Address { get; private set; }

		/// <summary>
		/// Carries only the source address; any byte value is accepted.
		/// </summary>
		public AddressEventArgs(byte address)
		{
			Address = address;
		}
	}
}
