/*
 * Result of a DTC setting request. It keeps the setting type that was confirmed and tags itself
 * with the matching response service id.
 */
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    public class ControlDTCSettingResponse : ResponseBase
    {
        public ControlDTCSettingResponse(byte srcAddress, byte destAddress, UDS_PGN pgn, UDS_SVC_DTC_SETTING_TYPE dtcSettingType) : base(srcAddress, destAddress, pgn)
        {
            Service = UDS_SERVICE_ID.CONTROL_DTC_SETTING_RESPONSE;
            DtcSettingType = dtcSettingType;
        }

        public UDS_SVC_DTC_SETTING_TYPE DtcSettingType { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
