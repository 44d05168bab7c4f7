namespace Zenvabex.API.Uds.Tools.Bridge
{
    /// <summary>
    /// Different types of UDS bridge modes.
    /// </summary>
    public enum BridgeModeType
    {
        /// <summary>
        /// Passed to IBridgeModeFactory to choose the bridge implementation.
        /// </summary>
        SelviriaUdsBridgeMode,
        SelviriaUdsBridgeModeLegacy
    }
}
