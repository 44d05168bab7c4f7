/*
 * Describes a write request whose content is any IDiagnosticIdentifier, such as
 * ConfigurationParameter or one of the DidF classes.
 */
using System;
using Zenvabex.API.Uds.DID;
using Zenvabex.ISO15765overJ1939;


namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    public class WriteDataByIdentifier : RequestBase
    {
        public WriteDataByIdentifier(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended, IDiagnosticIdentifier data) : base(
            srcAddress, destAddress, pgn, prio, p2Timeout, p2TimeoutExtended)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException("data");
            }

            // The object is kept by reference, so changes made to it after construction are part
            // of the request.
            Data = data;

            Service = UDS_SERVICE_ID.WRITE_DATA_BY_IDENTIFIER;
        }

        public IDiagnosticIdentifier Data { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
