namespace Zenvabex.API.J1939
{
	/// <summary>
	/// A J1939 address information.
	/// </summary>
	public class J1939ClientInfo
	{
		/// <summary>
		/// The client name.
		/// </summary>
		public J1939Name Name;
		/// <summary>
		/// The client address.
		/// </summary>
		public byte Address;
	}
}
