namespace Selviria.IoM.AppFramework.BLE.Connection;

/// <summary>
/// Reports that a peripheral is connected, handing over the features opened for the link.
/// </summary>
internal class ConnectedMessage : Message
{
    public FeatureSet Features { get; }

    public ConnectedMessage(IBlePeripheral peripheral, FeatureSet features) : base(peripheral)
    {
        Features = features;
    }
}
