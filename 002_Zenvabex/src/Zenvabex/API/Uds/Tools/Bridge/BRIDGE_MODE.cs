namespace Zenvabex.API.Uds.Tools.Bridge
{
    /// <summary>
    /// Indicates the state of uds bridge mode.
    /// </summary>
    public enum BRIDGE_MODE
    {
        /// <summary>
        /// Bridge mode is activated.
        /// </summary>
        ENABLED,
        /// <summary>
        /// Bridge mode is disabled.
        /// </summary>
        DISABLED,
        /// <summary>
        /// There was a failure to activate or deactivate the bridge mode.
        /// </summary>
        FAILURE
    }
}
