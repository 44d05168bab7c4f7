/*
 * Message announcing a completed disconnect; Disconnected takes its transition options, which
 * otherwise default to AUTO_RECONNECT.
 */
namespace Selviria.IoM.AppFramework.BLE.Connection;

internal class DisconnectedMessage : Message
{
    public ConnectTransitionOptions ConnectTransitionOptions { get; }

    public DisconnectedMessage(ConnectTransitionOptions connectTransitionOptions, IBlePeripheral peripheral) : base(peripheral)
    {
        ConnectTransitionOptions = connectTransitionOptions;
    }
}
