using Szechuan.Memory;

namespace Selviria.IoM.ProductDatabase.Protocol.Messages
{
    /// <summary>
    /// Every message but the product value fills one CAN frame of 8 bytes: the multiplexer, the
    /// message's fields, and 0xFF in the bytes left over.
    /// </summary>
    internal static class Frame
    {
        public const int LENGTH = 8;

        public static void WritePadding(this IByteWriter output, int contentLength)
        {
            for (int i = contentLength; i < LENGTH; ++i)
            {
                output.WriteByte(0xFF);
            }
        }

        /// <summary>
        /// Reads the multiplexer byte the message starts with, which the receiving side has already
        /// matched.
        /// </summary>
        public static IByteReader SkipMultiplexer(this IByteReader input)
        {
            _ = input.ReadByte();
            return input;
        }
    }
}
