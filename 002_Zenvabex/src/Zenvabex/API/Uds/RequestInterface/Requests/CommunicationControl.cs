/*
 * Describes a communication control request. The base class stores addressing, priority and
 * timeouts. This class adds the control type and communication type bytes, taken without checks,
 * and tags itself with the matching service id.
 */
using System;
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    public class CommunicationControl : RequestBase
    {
        public CommunicationControl(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended, byte controlType, byte communicationType) : base(
            srcAddress, destAddress, pgn, prio, p2Timeout, p2TimeoutExtended)
        {
            ControlType = controlType;
            CommunicationType = communicationType;

            // Service is abstract in ResponseBase, so each request sets its own id here. Without
            // this line the property would keep the enum's default value.
            Service = UDS_SERVICE_ID.COMMUNICATION_CONTROL;
        }

        public byte CommunicationType { get; private set; }

        public byte ControlType { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
