/*
 * Common base for every request. It reuses ResponseBase for source address, destination address
 * and PGN, and adds the P2 timeout, the extended P2 timeout and the priority.
 */
using System;
using Zenvabex.API.Uds.RequestInterface.Responses;
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    /// <summary>
    /// Because requests derive from ResponseBase, a request object can be handled anywhere an
    /// IResponse is expected, and it still must supply Service.
    /// </summary>
    public abstract class RequestBase : ResponseBase, IRequest
    {
        protected RequestBase(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended) : base(srcAddress, destAddress, pgn)
        {
            P2Timeout = p2Timeout;
            P2TimeoutExtended = p2TimeoutExtended;
            Prio = prio;
        }

        public TimeSpan P2Timeout { get; private set; }

        public TimeSpan P2TimeoutExtended { get; private set; }

        public byte Prio { get; private set; }
    }
}
