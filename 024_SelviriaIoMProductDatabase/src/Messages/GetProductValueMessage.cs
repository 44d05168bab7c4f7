/*
 * Builds the 8-byte get-value request: the type code, the product id, the 16-bit key in
 * BitConverter's machine byte order, then four 0xFF filler bytes.
 */
using System;

namespace Selviria.IoM.ProductDatabase.Messages
{
    public class GetProductValueMessage
    {
        private readonly byte multiplexer = MessageTypes.GET_PRODUCT_VALUE;

        public byte[] Payload(byte internalProductId, ushort key)
        {
            var payload = new byte[8];
            // On a little-endian machine key 0x1234 gives keyBytes {0x34, 0x12}, so byte 2 carries
            // the low half of the key.
            var keyBytes = BitConverter.GetBytes(key);

            payload[0] = multiplexer;
            payload[1] = internalProductId;
            payload[2] = keyBytes[0];
            payload[3] = keyBytes[1];
            payload[4] = 0xFF;
            payload[5] = 0xFF;
            payload[6] = 0xFF;
            payload[7] = 0xFF;

            return payload;

        }
    }
}
