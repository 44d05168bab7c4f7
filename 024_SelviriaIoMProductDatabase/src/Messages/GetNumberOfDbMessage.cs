/*
 * Builds the 8-byte request for the number of databases: the type code followed by seven 0xFF
 * filler bytes.
 */
namespace Selviria.IoM.ProductDatabase.Messages
{
    public class GetNumberOfDbMessage
    {
        private readonly byte multiplexer = MessageTypes.GET_NUMBER_OF_DB;

        public byte[] Payload()
        {
            return new byte[] { multiplexer, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
        }
    }
}
