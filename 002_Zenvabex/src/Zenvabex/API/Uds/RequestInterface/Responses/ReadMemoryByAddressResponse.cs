/*
 * Result of a memory read. It keeps the returned bytes as a list that must not be null, though it
 * may be empty.
 */
using System;
using System.Collections.Generic;
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    public class ReadMemoryByAddressResponse : ResponseBase
    {
        public ReadMemoryByAddressResponse(byte srcAddress, byte destAddress, UDS_PGN pgn, List<byte> dataRecord) : base(srcAddress, destAddress, pgn)
        {
            if (dataRecord == null)
            {
                throw new System.ArgumentNullException("dataRecord");
            }

            // The caller's list is kept by reference, so bytes added to it later appear here.
            DataRecord = dataRecord;

            Service = UDS_SERVICE_ID.READ_MEMORY_BY_ADDRESS_RESPONSE;
        }
        public List<byte> DataRecord { get; private set; }
        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
