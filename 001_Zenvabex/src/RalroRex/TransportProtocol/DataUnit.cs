using System;
using Zenvabex.API.J1939;

namespace RalroRex.TransportProtocol
{
	/// <summary>
	/// Represents the generic data payload that needs to be sent.  This can be a direct J1939 broadcast
	/// or a transport protocol session dialog.  The PDUFormat is used to determine if a message is
	/// broadcast or peer to peer.
	/// </summary>
	/// <remarks>As per SAE standard, DataUnit is immutable.</remarks>
	public struct DataUnit
	{
		public DataUnit(byte[] data, ushort pgn)
		{
			// Rejecting null here keeps Length from throwing. A default(DataUnit) still has null
			// Data, and its Length throws.
			if(data == null)
			{
				throw new ArgumentNullException(nameof(data), "Missing data payload when creating DataUnit");
			}
			
			Data = data;
			Pgn = pgn;
		}
		/// <summary>
		/// Message data is stored by reference, not copied.
		/// </summary>
		public DataUnit(J1939Message message) : this(message.Data, message.Pgn)
		{
		}
		
		public byte[] Data { get; }
		public ushort Length
		{
			get
			{
				// Cast to ushort: lengths above 65535 wrap.
				return (ushort)Data.Length;
			}
		}
		public ushort Pgn { get; }
	}
}
