using System;
using System.Globalization;
using System.IO;

namespace Zenvabex.Util.IntelHex
{
	/// <summary>
	/// Reads Intel HEX records (":LLAAAATT[DD...]CC") line by line, checks each checksum, applies
	/// the extended segment and linear addresses and passes the data records to the listener.
	/// </summary>
	public class Parser
	{
		private readonly TextReader reader;
		private IDataListener listener;
		private uint upperAddress;

		public Parser(Stream stream)
		{
			reader = new StreamReader(stream);
		}

		public void SetDataListener(IDataListener listener)
		{
			this.listener = listener;
		}

		public void Parse()
		{
			string line;
			int lineNumber = 0;
			while ((line = reader.ReadLine()) != null)
			{
				lineNumber++;
				line = line.Trim();
				if (line.Length == 0)
				{
					continue;
				}

				Record record = ParseRecord(line, lineNumber);
				switch (record.Type)
				{
					case RecordType.DATA:
						// A data address is the upper address plus the record's 16-bit offset. The
						// upper address starts at 0.
						listener?.Data(upperAddress + record.Address, record.Data);
						break;
					case RecordType.EXT_SEG:
						// Segment base is the value × 16. For example, 0x1000 gives 0x10000.
						upperAddress = (uint)((record.Data[0] << 8 | record.Data[1]) << 4);
						break;
					case RecordType.EXT_LIN:
						// Linear base puts the value in the upper 16 bits. For example, 0x0800
						// gives 0x08000000.
						upperAddress = (uint)(record.Data[0] << 8 | record.Data[1]) << 16;
						break;
					case RecordType.EOF:
						listener?.Eof();
						// Lines after the EOF record are never read.
						return;
				}
			}
		}

		private static Record ParseRecord(string line, int lineNumber)
		{
			// The shortest record is ':' plus five bytes written as ten hex digits. An even length
			// cannot be ':' plus whole byte pairs.
			if (line[0] != ':' || line.Length < 11 || line.Length % 2 == 0)
			{
				throw new IntelHexException("Invalid record in line " + lineNumber);
			}

			byte[] bytes = new byte[(line.Length - 1) / 2];
			byte sum = 0;
			for (int i = 0; i < bytes.Length; i++)
			{
				if (!byte.TryParse(line.Substring(1 + 2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
				{
					throw new IntelHexException("Invalid hex digits in line " + lineNumber);
				}
				sum += bytes[i];
			}

			// Count, two address bytes, type and checksum are the five bytes beyond the data.
			if (bytes.Length != bytes[0] + 5)
			{
				throw new IntelHexException("Invalid record length in line " + lineNumber);
			}

			// The byte sum wraps at 256, so a correct checksum brings the total of all bytes to
			// zero.
			if (sum != 0)
			{
				throw new IntelHexException("Invalid checksum in line " + lineNumber);
			}

			if (bytes[3] > (byte)RecordType.START_LIN)
			{
				throw new IntelHexException("Unknown record type in line " + lineNumber);
			}

			var data = new byte[bytes[0]];
			Array.Copy(bytes, 4, data, 0, data.Length);
			return new Record { Length = bytes[0], Address = (uint)(bytes[1] << 8 | bytes[2]), Type = (RecordType)bytes[3], Data = data };
		}
	}
}
