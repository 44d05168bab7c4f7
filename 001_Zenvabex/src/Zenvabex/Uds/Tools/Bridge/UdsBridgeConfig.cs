using Zenvabex.API.J1939;
using Zenvabex.API.Uds;
using Zenvabex.API.Uds.RequestInterface;
using Zenvabex.API.Uds.Tools.Bridge;

namespace Zenvabex.Uds.Tools.Bridge
{
    /// <summary>
    /// Represent the configuration for UDS communication for Gateway Module (VCI Configurator and RXI VM)  
    /// It inherits from UDS Config and adds the J1939 name to it. 
    /// </summary>
    public class UdsBridgeConfig : UdsConfig
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public UdsBridgeConfig()
        {
        }

        /// <summary>
        /// Copy constructor: base fields are copied by the UdsConfig constructor, and Name gets a
        /// new J1939Name built from the source, so the copy has its own Name object.
        /// </summary>
        public UdsBridgeConfig(UdsBridgeConfig udsBrisgeConfig) : base((UdsConfig)udsBrisgeConfig)
        {
            // A source with a null Name is passed straight to the J1939Name constructor.
            Name = new J1939Name(udsBrisgeConfig.Name);
        }

        /// <summary>
        /// Represent a J1939 device.
        /// </summary>
        public J1939Name Name { get; set; }
    }
}
