using System;
using Zenvabex.Isobus;

namespace Zenvabex.API.Uds
{
    /// <summary>
    /// A configuration to have different configuration for different connections opening with the UdsClientFactory.
    /// </summary>
    public interface IUdsClientConfiguration
    {
        /// <summary>
        /// Configured functional destination address.
        /// </summary>
        byte FunctionalDestinationAddress { get; set; }

        /// <summary>
        /// Configured P2 timeout.
        /// </summary>
        TimeSpan P2DefaultTimeout { get; set; }

        /// <summary>
        /// Configured P2Star (extended) timeout.
        /// </summary>
        TimeSpan P2DefaultTimeoutExtended { get; set; }

        /// <summary>
        /// Configured prio.
        /// </summary>
        byte Prio { get; set; }

        /// <summary>
        /// Configured S3 timeout.
        /// </summary>
        TimeSpan S3Timeout { get; set; }

        /// <summary>
        /// Default Timeout for transport protocol.
        /// </summary>
        TimeSpan TimeoutTp { get; set; }
    }
}
