using Zenvabex.API.Uds.Transport;
using System;

namespace Zenvabex.Uds.Transport
{
    /// <summary>
    /// Configuration class for IUdsTransport.
    /// </summary>
    public class UdsTransportConfiguration : IUdsTransportConfiguration
    {
        /// <summary>
        /// Ctor with default values.
        /// <code>
        /// P2BusDelay = TimeSpan.FromMilliseconds(500);
        /// FireAndForgetDelay = TimeSpan.FromMilliseconds(25);
        /// </code>
        /// </summary>
        public UdsTransportConfiguration()
        {
            // Both delays can be changed after construction, and FireAndForgetAsync reads
            // FireAndForgetDelay again on every call. Setting it to TimeSpan.Zero turns off the
            // wait after a send.
            P2BusDelay = TimeSpan.FromMilliseconds(500);
            FireAndForgetDelay = TimeSpan.FromMilliseconds(25);
        }

        /// <summary>
        /// Delay for processing messages in the bus. Default value: 500ms
        /// </summary>
        public TimeSpan P2BusDelay { get; set; }

        /// <summary>
        /// Asynchronous delay after a fire and forget send action. Default value: 25ms
        /// </summary>
        public TimeSpan FireAndForgetDelay { get; set; }
    }
}
