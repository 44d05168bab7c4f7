/*
 * Builds the 8-byte product-info request: the type code, the product id, then six 0xFF filler
 * bytes.
 */
namespace Selviria.IoM.ProductDatabase.Messages
{
    public class GetProductInfoMessage
    {
        private readonly byte multiplexer = MessageTypes.GET_PRODUCT_INFO;


        public byte[] Payload(byte produktId)
        {
            return new byte[] {multiplexer, produktId, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF};
        }
    }
}
