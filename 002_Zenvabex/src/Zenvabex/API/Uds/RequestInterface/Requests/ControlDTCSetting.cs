/*
 * Describes a request that switches DTC setting. It stores the chosen setting type alongside the
 * addressing and timeouts kept by RequestBase, and sets the matching service id.
 */
using System;
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    public class ControlDTCSetting : RequestBase
    {
        public ControlDTCSetting(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended, UDS_SVC_DTC_SETTING_TYPE dtcSettingType) : base(
            srcAddress, destAddress, pgn, prio, p2Timeout, p2TimeoutExtended)
        {
            DtcSettingType = dtcSettingType;
            Service = UDS_SERVICE_ID.CONTROL_DTC_SETTING;
        }

        public UDS_SVC_DTC_SETTING_TYPE DtcSettingType { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
