/*
 * Builds a variable-length product-value frame: the type code, the product id, the 16-bit key in
 * machine byte order, then the value bytes unchanged, with no filler.
 */
using System;

namespace Selviria.IoM.ProductDatabase.Messages
{
    public class ProductValueMessage
    {
        private readonly byte multiplexer = MessageTypes.PRODUCT_VALUE;

        public byte[] Payload(byte internalProductId, ushort key, byte[] value)
        {
            // The frame is the value plus a 4-byte header, so on a little-endian machine id 0x41,
            // key 0x0102 and value {0xAA} give 09 41 02 01 AA; value must not be null.
            var payload = new byte[value.Length + 4];
            var keyBytes = BitConverter.GetBytes(key);

            payload[0] = multiplexer;
            payload[1] = internalProductId;
            payload[2] = keyBytes[0];
            payload[3] = keyBytes[1];

            Buffer.BlockCopy(value, 0, payload, 4, value.Length);

            return payload;

        }
    }
}
