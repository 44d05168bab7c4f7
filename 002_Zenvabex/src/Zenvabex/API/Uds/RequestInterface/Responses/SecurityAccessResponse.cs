/*
 * Result of a security access request. It holds the level and a seed list that starts empty and
 * that callers fill, since only the property setter is private.
 */
using System.Collections.Generic;
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    public class SecurityAccessResponse : ResponseBase
    {
        public SecurityAccessResponse(byte srcAddress, byte destAddress, UDS_PGN pgn, byte secLevel) : base(srcAddress, destAddress, pgn)
        {
            Seed = new List<byte>();
            SecLevel = secLevel;

            Service = UDS_SERVICE_ID.SECURITY_ACCESS_RESPONSE;
        }

        public byte SecLevel { get; private set; }

        public List<byte> Seed { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
