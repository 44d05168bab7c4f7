/*
 * Parses Intel HEX, from a file path or an open stream, into a RangeDetector.
 */
using System.IO;

namespace Zenvabex.Util
{
    public interface IIntelhexParserService
    {
        IntelHex.Listeners.RangeDetector ParseIntelHex(string filePath);

        IntelHex.Listeners.RangeDetector ParseIntelHex(Stream ifs);
    }
}
