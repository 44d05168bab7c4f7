/*
 * Result of a session change. It keeps the session and two server timing values.
 */
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    public class DiagnosticSessionControlResponse : ResponseBase
    {
        public DiagnosticSessionControlResponse(byte srcAddress, byte destAddress, UDS_PGN pgn, UDS_SESSION udsSession, ushort p2ServerMaxMs, ushort p2ServerMax10Ms) : base(srcAddress, destAddress, pgn)
        {
            UdsSession = udsSession;
            // The two timing values are stored exactly as passed, with no scaling applied. For
            // example, 500 passed as p2ServerMax10Ms stays 500.
            P2ServerMaxMs = p2ServerMaxMs;
            P2ServerMax10Ms = p2ServerMax10Ms;

            Service = UDS_SERVICE_ID.DIAGNOSTIC_SESSION_CONTROL_RESPONSE;
        }

        public ushort P2ServerMax10Ms { get; private set; }

        public ushort P2ServerMaxMs { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }

        public UDS_SESSION UdsSession { get; private set; }
    }
}
