/*
 * Builds the 8-byte request for all values of one product: the type code, the internal product id,
 * then six 0xFF filler bytes.
 */
namespace Selviria.IoM.ProductDatabase.Messages
{
    public class GetAllProductValuesMessage
    {
        private readonly byte multiplexer = MessageTypes.GET_ALL_PRODUCT_VALUES;

        public byte[] Payload(byte internalProductId)
        {
            return new byte[] { multiplexer, internalProductId, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
        }
    }
}
