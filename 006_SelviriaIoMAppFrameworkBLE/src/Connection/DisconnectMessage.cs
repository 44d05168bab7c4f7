/*
 * Message requesting a disconnect for a peripheral. It carries the transition options and an
 * optional feature set that Disconnecting disposes before disconnecting the device.
 */
using Selviria.IoM.AppFramework.Core;

namespace Selviria.IoM.AppFramework.BLE.Connection;

internal class DisconnectMessage : Message
{
    public ConnectTransitionOptions ConnectTransitionOptions { get; }
    public FeatureSet? Features { get; }

    public DisconnectMessage(IBlePeripheral peripheral, ConnectTransitionOptions connectTransitionOptions, FeatureSet? features)
        : base(peripheral)
    {
        Features = features;
        ConnectTransitionOptions = connectTransitionOptions;
    }
}
