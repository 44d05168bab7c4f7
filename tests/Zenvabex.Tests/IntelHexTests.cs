using System.Text;
using Zenvabex.Util;
using Zenvabex.Util.IntelHex;

namespace Zenvabex.Tests;

public class IntelHexTests
{
    private static Stream Hex(string text) => new MemoryStream(Encoding.ASCII.GetBytes(text));

    [Fact]
    public void RecordsBecomeRangesAtTheirExtendedAddress()
    {
        // In Intel HEX, the type 04 record sets the upper 16 address bits to 0x0800. The records
        // at 0x0000 and 0x0004 adjoin and merge into one 8-byte range. The one at 0x0020 leaves a
        // gap and starts a second range. The type 01 record is the end of file.
        var ranges = new IntelhexParserService().ParseIntelHex(Hex(
            ":020000040800F2\n:0400000001020304F2\n:0400040005060708DE\n:0400200009000000D3\n:00000001FF\n"));

        Assert.Equal(new uint[] { 0x08000000, 0x08000020 }, ranges.Ranges.Select(r => r.Start));
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, ranges.Ranges[0].Data);
        Assert.True(ranges.IsEofReached);
    }

    [Fact]
    public void BadChecksumIsRefused()
    {
        // This is the good first record from the test above with its checksum byte raised by one,
        // so only the checksum is wrong.
        var e = Assert.Throws<IntelHexException>(() => new IntelhexParserService().ParseIntelHex(Hex(":0400000001020304F3\n:00000001FF\n")));

        Assert.Contains("checksum", e.Message);
    }
}
