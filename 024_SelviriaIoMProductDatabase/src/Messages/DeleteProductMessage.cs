/*
 * Builds the 8-byte delete request: the type code, then the product id, then six 0xFF filler
 * bytes.
 */
namespace Selviria.IoM.ProductDatabase.Messages
{
    public class DeleteProductMessage
    {
        private readonly byte multiplexer = MessageTypes.DELETE_PRODUCT;

        public byte[] Payload(byte produktId)
        {
            return new byte[] { multiplexer, produktId, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
        }
    }
}
