/*
 * Builds the 8-byte set-active-product request: the type code, the product id, then six 0xFF
 * filler bytes.
 */
namespace Selviria.IoM.ProductDatabase.Messages
{
    public class SetActiveProductNumberMessage
    {
        private readonly byte multiplexer = MessageTypes.SET_ACTIVE_PRODUCT_ID;

        public byte[] Payload(byte produktId)
        {
            return new byte[] { multiplexer, produktId, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
        }
    }
}
