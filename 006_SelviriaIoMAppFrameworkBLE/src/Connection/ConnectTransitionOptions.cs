/*
 * Reasons passed along with connect, disconnect and abort transitions between connection states.
 */
namespace Selviria.IoM.AppFramework.BLE.Connection;

public enum ConnectTransitionOptions
{
    INITIAL_PAIRING,
    AUTO_RECONNECT,
    BY_USER,
    INVALIDATED,
    NOT_SUPPORTED_PERIPHERAL
}
