using Zenvabex.API.Logging;
using Zenvabex.API.Uds;
using Zenvabex.API.Uds.RequestInterface;
using Zenvabex.API.Uds.Tools.Bridge;
using Zenvabex.SAK;
using System.Collections.Generic;

namespace Zenvabex.Uds.Tools.Bridge
{
    /// <summary>
    /// Factory to create BridgeMode.
    /// </summary>
    public class BridgeModeFactory : IBridgeModeFactory
    {
        /// <summary>
        /// Available bridge modes.
        /// </summary>
        private Dictionary<BridgeModeType, IUdsBridgeMode> bridgeModes;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="udsClient">UDS Client</param>
        /// <param name="j1939NetworkManager">The J1939 Network Manager.</param>
        /// <param name="logger">ILogger Interface</param>
        /// <param name="udsRequestBasedClient">The interface to the UDS Request based client.</param>
        /// <param name="seedAndkeyManager">Instance that manager all the seed and key calculation.</param>
        public BridgeModeFactory(IUdsClient udsClient,
                                 API.J1939.IJ1939NetworkManager j1939NetworkManager,
                                 ILogger logger,
                                 IUdsRequestBasedClient udsRequestBasedClient,
                                 ISeedAndKeyManager seedAndkeyManager)
        {
            // Each mode is built once here, so GetBridgeMode always returns the same instance and
            // its connected state is shared by every caller.
            this.bridgeModes = new Dictionary<BridgeModeType, IUdsBridgeMode>();

            this.bridgeModes.Add(BridgeModeType.SelviriaUdsBridgeMode, new SelviriaUdsBridgeMode(udsClient, j1939NetworkManager, udsRequestBasedClient, logger, seedAndkeyManager));
            // Both modes share the same client, network manager and seed-and-key manager.
            this.bridgeModes.Add(BridgeModeType.SelviriaUdsBridgeModeLegacy, new SelviriaUdsBridgeModeLegacy(udsClient, j1939NetworkManager, logger, seedAndkeyManager));
        }

        /// <inheritdoc/>
        public IUdsBridgeMode GetBridgeMode(BridgeModeType bridgeModeType)
        {
            // Indexer lookup: a type not added above throws KeyNotFoundException.
            return this.bridgeModes[bridgeModeType];
        }
    }
}
