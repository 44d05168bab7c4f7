/*
 * Maps a raw byte to a spreader category: 0x00–0x02 and 0x06–0x08 give AutoTs, 0x03–0x05 give
 * Vset, and any other value, such as 0x09, gives Other.
 */
using SpreaderToolbox.Enum;
namespace SpreaderToolbox.Extensions
{
    public static class BleSpreaderTypeExtension
    {
        public static BleSpreaderType ToBleSpreaderType(this byte i)
        {
            switch (i)
            {
                case 0x00:
                case 0x01:
                case 0x02:
                case 0x06:
                case 0x07:
                case 0x08:
                    return BleSpreaderType.AutoTs;
                case 0x03:
                case 0x04:
                case 0x05:
                    return BleSpreaderType.Vset;
                default:
                    return BleSpreaderType.Other;
            }
        }
    }
}
