using System.Collections.Generic;
using System.Linq;

namespace Zenvabex.Util.IntelHex.Listeners
{
	/// <summary>
	/// Collects the parsed data into contiguous memory ranges: data that continues the previous
	/// record's range is appended, any gap starts a new range.
	/// </summary>
	public class RangeDetector : IDataListener
	{
		public class Range
		{
			public uint Start { get; set; }

			public List<byte> Data { get; } = new List<byte>();

			public uint End => Start + (uint)Data.Count;
		}

		public List<Range> Ranges { get; } = new List<Range>();

		public bool IsEofReached { get; private set; }

		public void Data(uint address, byte[] data)
		{
			Range last = Ranges.LastOrDefault();
			if (last == null || last.End != address)
			{
				last = new Range { Start = address };
				Ranges.Add(last);
			}
			last.Data.AddRange(data);
		}

		public void Eof()
		{
			IsEofReached = true;
		}
	}
}
