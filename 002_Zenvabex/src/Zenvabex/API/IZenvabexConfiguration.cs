using Zenvabex.API.ISO15765overJ1939;
using Zenvabex.API.J1939;
using Zenvabex.API.Uds;
using Zenvabex.API.Uds.Transport;

namespace Zenvabex.API
{
    /// <summary>
    /// All protocol configuration sections of Zenvabex in one place.
    /// </summary>
    public interface IZenvabexConfiguration
    {
        /// <summary>
        /// Getters only. Each section is its own interface, and none can be replaced through this
        /// one.
        /// </summary>
        IIsoTpConfiguration IsoTpConfiguration { get; }

        IJ1939BasicConfiguration J1939BasicConfiguration { get; }

        IJ1939NetworkManagerConfiguration J1939NetworkManagerConfiguration { get; }

        IJ1939TpConfiguration J1939TPConfiguration { get; }

        IUdsClientConfiguration UdsClientConfiguration { get; }

        IUdsTransportConfiguration UdsTransportConfiguration { get; }
    }
}
