/*
 * Wraps a payload into a J1939 message on ProductDbService.MESSAGE_PGN, with priority 7, this node
 * as source and a fixed destination, and writes it to the bus. Each sequence sends its requests
 * through this class.
 */
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.BLE.CAN;
using RalroRex;
using System.Runtime.CompilerServices;

// Allow joined access testing if required
[assembly: InternalsVisibleTo("IoMDataService_Tests")]

namespace Selviria.IoM.ProductDatabase
{
    public class ProductDbMessageSender
    {
        private readonly IJ1939 j1939;
        private readonly byte j1939DestinationAddress = 0xA0;
        /// <summary>Constructor</summary>
        /// <param name="j1939">J1939Service object</param>
        public ProductDbMessageSender(IJ1939 j1939)
        {
            this.j1939 = j1939;
        }

        /// <summary>
        /// Hands the payload array to the message as it is; the caller builds the full payload,
        /// including its message type byte.
        /// </summary>
        public async Task<bool> WriteMessage(byte[] msgPayLoad)
        {
            J1939Message msg = new J1939Message()
            {
                Src = this.j1939.Address,
                Dest = this.j1939DestinationAddress,
                Pgn = ProductDbService.MESSAGE_PGN,
                Prio = 0x07,
                Data = msgPayLoad
            };

            // Returns the bus write's boolean. The sequences treat false as a send failure and
            // finish with an error.
            return await this.j1939.Write(msg).ConfigureAwait(true);
        }
    }
}
