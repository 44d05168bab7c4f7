/*
 * Holds one Intel HEX record and renders it for display. For example, address 0x10 with bytes 01
 * AB gives the Type name followed by " @0x0010 [01 ab]".
 */
using System;
using System.Text;

namespace Zenvabex.Util.IntelHex
{
	public class Record
	{
		public uint Length;
		public uint Address;
		public RecordType Type;
		public Byte[] Data;
		
		public override String ToString() {
			var buff = new StringBuilder();
			buff.Append(this.Type);
			buff.Append(" @");
			buff.Append(String.Format("0x{0:x4}", this.Address));
			buff.Append(" [");
			foreach (var element in this.Data) {
				buff.Append(String.Format("{0:x2}",element));
				buff.Append(" ");
			}
			// Strips the trailing space; empty Data prints [].
			if (this.Data.Length > 0) {
				buff.Remove(buff.Length - 1, 1);
			}
			buff.Append("]");

			return buff.ToString();
		}
	}
}
