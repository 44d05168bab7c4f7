/*
 * Creates the per-transfer objects used by the ISO-TP layer, one per address information key. Each
 * one gets the same network manager and ISO-TP configuration, so flow control uses the configured
 * block size, STmin and priority together with this client's address.
 */
using Zenvabex.API.ISO15765overJ1939;
using Zenvabex.API.J1939;

namespace Zenvabex.ISO15765overJ1939
{
    public class MultiPartMessageFactory : IMultiPartMessageFactory
    {
        private IIsoTpConfiguration isoTpConfiguration;
        private IJ1939NetworkManager j1939NetworkManager;

        public MultiPartMessageFactory(IJ1939NetworkManager j1939NetworkManager, IIsoTpConfiguration isoTpConfiguration)
        {
            this.j1939NetworkManager = j1939NetworkManager;
            this.isoTpConfiguration = isoTpConfiguration;
        }

        public IMultiPartMessageToReceive CreateMultiPartMessageToReceive(J1939AddressInformation addressInformation)
        {
            return new MultiPartMessageToReceive(addressInformation, j1939NetworkManager, isoTpConfiguration);
        }

        public IMultiPartMessageToSend CreateMultiPartMessageToSend(J1939AddressInformation addressInformation)
        {
            return new MultiPartMessageToSend(addressInformation, j1939NetworkManager, isoTpConfiguration);
        }
    }
}
