using Zenvabex.API;
using Zenvabex.API.ISO15765overJ1939;
using Zenvabex.API.J1939;
using Zenvabex.API.Uds;
using Zenvabex.API.Uds.Transport;

namespace Zenvabex
{
    /// <summary>
    /// Groups the six protocol configuration sections into one object. Each is set only in the
    /// constructor and has a private setter, so the sections can't be swapped from outside, though
    /// the section objects themselves may still change.
    /// </summary>
    public class ZenvabexConfiguration : IZenvabexConfiguration
    {

        /// <summary>
        /// Arguments are stored as given without null checks, so a missing section only shows up
        /// when a consumer reads it.
        /// </summary>
        public ZenvabexConfiguration(IJ1939BasicConfiguration j1939BasicConfiguration, IJ1939TpConfiguration j1939TPConfiguration,
                              IIsoTpConfiguration isoTpConfiguration, IUdsTransportConfiguration udsTransportConfiguration, 
                              IJ1939NetworkManagerConfiguration j1939NetworkManagerConfiguration,
                              IUdsClientConfiguration udsClientConfiguration)
        {
            this.J1939BasicConfiguration = j1939BasicConfiguration;
            this.J1939TPConfiguration = j1939TPConfiguration;
            this.IsoTpConfiguration = isoTpConfiguration;
            this.UdsTransportConfiguration = udsTransportConfiguration;
            this.J1939NetworkManagerConfiguration = j1939NetworkManagerConfiguration;
            this.UdsClientConfiguration = udsClientConfiguration;
        }

        // Summary:
        //     Configuration section for the ISO Transport protocol (ISO15765 over J1939)
        public IIsoTpConfiguration IsoTpConfiguration { get; private set; }
        // Summary:
        //     Configuration section for the base J1939
        public IJ1939BasicConfiguration J1939BasicConfiguration { get; private set; }
        // Summary:
        //     Configuration section for the J1939 network management
        public IJ1939NetworkManagerConfiguration J1939NetworkManagerConfiguration { get; private set; }
        // Summary:
        //     Configuration section for Transport Protocols
        public IJ1939TpConfiguration J1939TPConfiguration { get; private set; }
        // Summary:
        //     Configuration of the Uds client
        public IUdsClientConfiguration UdsClientConfiguration { get; private set; }
        // Summary:
        //     Configuration of the uds transport protocol
        public IUdsTransportConfiguration UdsTransportConfiguration { get; private set; }

    }
}
