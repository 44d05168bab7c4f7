namespace Zenvabex.API.Uds.Tools.Bridge
{
    /// <summary>
    /// A factory to get a bridge mode.
    /// </summary>
    public interface IBridgeModeFactory
    {
        /// <summary>
        /// Returns the bridge mode implementation for the given type.
        /// </summary>
        IUdsBridgeMode GetBridgeMode(BridgeModeType bridgeModeType);
    }
}
