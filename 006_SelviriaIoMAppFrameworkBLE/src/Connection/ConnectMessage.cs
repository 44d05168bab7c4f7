/*
 * Message carrying a peripheral and the transition options for a connect request sent through the
 * state dispatcher.
 */
namespace Selviria.IoM.AppFramework.BLE.Connection;

internal class ConnectMessage : Message
{
    public ConnectTransitionOptions ConnectTransitionOptions { get; }

    public ConnectMessage(IBlePeripheral peripheral, ConnectTransitionOptions connectTransitionOptions) : base(peripheral)
    {
        ConnectTransitionOptions = connectTransitionOptions;
    }
}
