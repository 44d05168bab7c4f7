/*
 * Creates a new UdsRequest on every call. Each one gets the configuration, ISO-TP over J1939
 * channel and logger captured at construction, plus the request data and observer passed in.
 */
using Zenvabex.API.Logging;
using Zenvabex.API.Uds.Transport;
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.Uds.Transport
{
    public class UdsTransportRequestFactory : IUdsTransportRequestFactory
    {
        private IIsoTpOverJ1939Internal iSO15765OverJ1939;
        private ILogger logger;
        private IUdsTransportConfiguration udsTransportConfiguration;

        public UdsTransportRequestFactory(IUdsTransportConfiguration udsTransportConfiguration, IIsoTpOverJ1939Internal iSO15765OverJ1939, ILogger logger)
        {
            this.udsTransportConfiguration = udsTransportConfiguration;
            this.iSO15765OverJ1939 = iSO15765OverJ1939;
            this.logger = logger;
        }

        /// <summary>
        /// UdsTransport calls this once per dispatched item and disposes the returned request when
        /// it finishes, so no instance is reused.
        /// </summary>
        public IUdsRequest GetUdsTransportRequestInstance(UdsRequestInformation udsRequestInfo, IRequestChangedObserver requestChangedObserver)
        {
            return new UdsRequest(udsRequestInfo, iSO15765OverJ1939, logger, udsTransportConfiguration, requestChangedObserver);
        }
    }
}
