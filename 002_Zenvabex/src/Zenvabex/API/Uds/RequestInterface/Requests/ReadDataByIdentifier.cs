/*
 * Describes a read request for one 16-bit data identifier, together with a text uid passed through
 * unchanged.
 */
using System;
using Zenvabex.ISO15765overJ1939;


namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    public class ReadDataByIdentifier : RequestBase
    {
        public ReadDataByIdentifier(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended, ushort identifier, string uid) : base(
            srcAddress, destAddress, pgn, prio, p2Timeout, p2TimeoutExtended)
        {
            Identifier = identifier;
            Service = UDS_SERVICE_ID.READ_DATA_BY_IDENTIFIER;
            // The uid is stored as given, so it may be null or empty.
            UID = uid;
        }

        public ushort Identifier { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }

        public string UID { get; private set; }
    }
}
