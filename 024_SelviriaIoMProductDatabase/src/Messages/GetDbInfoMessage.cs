/*
 * Builds the 8-byte database-info request: the type code, an id byte from the caller, then 0xFF
 * filler; ReadDatabaseStructure passes a database number with product number 0.
 */
namespace Selviria.IoM.ProductDatabase.Messages
{
    public class GetDbInfoMessage
    {
        private readonly byte multiplexer = MessageTypes.GET_DB_INFO;

        public byte[] Payload(byte internalProductId)
        {
            return new byte[] { multiplexer, internalProductId, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
        }
    }
}
