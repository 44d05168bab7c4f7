/*
 * Parses Intel HEX input into a RangeDetector. The path overload opens the file read-only, still
 * lets other handles read and write it, and disposes it afterwards. The stream overload wires a
 * Parser to a new RangeDetector listener and returns that listener once Parse returns.
 */
using System;
using System.IO;
using Zenvabex.Util.IntelHex;
using Zenvabex.Util.IntelHex.Listeners;

namespace Zenvabex.Util
{
	public class IntelhexParserService : IIntelhexParserService
	{
		public RangeDetector ParseIntelHex(String filePath)
		{
			RangeDetector parsedObject = null;
            using (var ifs = new System.IO.FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
				parsedObject = this.ParseIntelHex(ifs);
			}
			return parsedObject;
		}
		public RangeDetector ParseIntelHex(Stream ifs)
		{
			if (ifs == null)
			{
				throw new System.ArgumentNullException("ifs");
				
			}
			// The caller keeps ownership of ifs; it is not closed here.
			var parser = new Parser(ifs);
			var listener = new RangeDetector();

			parser.SetDataListener(listener);
			parser.Parse();

			return listener;
		}
	}
}
