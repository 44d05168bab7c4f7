/*
 * Describes a read request for a block of ECU memory, given as a 32-bit start address and a 32-bit
 * size.
 */
using System;
using Zenvabex.ISO15765overJ1939;


namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    public class ReadMemoryByAddress : RequestBase
    {
        public ReadMemoryByAddress(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended, uint address, uint size) : base(
            srcAddress, destAddress, pgn, prio, p2Timeout, p2TimeoutExtended)
        {
            Address = address;
            Size = size;

            Service = UDS_SERVICE_ID.READ_MEMORY_BY_ADDRESS;
        }

        /// <summary>
        /// Both values are stored without range checks, so a size of 0 is accepted as is.
        /// </summary>
        public uint Address { get; private set; }
        public uint Size { get; private set; }
        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
