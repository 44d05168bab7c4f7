/*
 * Describes a diagnostic session change request. It carries the target UDS_SESSION plus the base
 * addressing, priority and timeouts, and marks itself with the session control service id.
 */
using System;
using Zenvabex.ISO15765overJ1939;


namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    public class DiagnosticSessionControl : RequestBase
    {
        public DiagnosticSessionControl(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended, UDS_SESSION udsSession) : base(
            srcAddress, destAddress, pgn, prio, p2Timeout, p2TimeoutExtended)
        {
            UdsSession = udsSession;
            Service = UDS_SERVICE_ID.DIAGNOSTIC_SESSION_CONTROL;
        }

        public override UDS_SERVICE_ID Service { get; protected set; }

        public UDS_SESSION UdsSession { get; private set; }
    }
}
