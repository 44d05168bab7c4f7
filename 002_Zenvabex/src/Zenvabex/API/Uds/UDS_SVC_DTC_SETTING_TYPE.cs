/*
 * DTC setting type bytes passed to SvcControlDTCSettingAsync, service 0x85.
 */
namespace Zenvabex.API.Uds
{
    public enum UDS_SVC_DTC_SETTING_TYPE
    {
        ON = 0x01,
        OFF = 0x02,
        OFF_NO_TP = 0x42
    }
}
