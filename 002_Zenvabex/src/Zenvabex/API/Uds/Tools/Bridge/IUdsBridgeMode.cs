using System;
using System.Threading.Tasks;

namespace Zenvabex.API.Uds.Tools.Bridge
{
    /// <summary>
    /// Bridge lifecycle: connect, open, close, disconnect; open and close report their result as a
    /// BRIDGE_MODE.
    /// </summary>
    public interface IUdsBridgeMode
    {
        /// <summary>
        /// Closes the bridge.
        /// </summary>
        Task<BRIDGE_MODE> CloseBridgeAsync();

        /// <summary>
        /// Connects to the bridge.
        /// </summary>
        /// <param name="ecuAddress">Optional specific ecu address for bridge</param>
        /// <returns>Succeeded or not</returns>
        Task<bool> ConnectAsync(byte ecuAddress = 0xFE, string ecuType = "");

        /// <summary>
        /// Disconnects from the bridge.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Opens the bridge.
        /// </summary>
        /// <param name="ecuRebootDelay">The waiting time for an action to take effect. Suggested by the bridge mode.</param>
        Task<BRIDGE_MODE> OpenBridgeAsync(TimeSpan? ecuRebootDelay = null);
    }
}
