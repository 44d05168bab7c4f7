/*
 * Holds the two adjustable delays of the UDS transport: the P2 bus delay and the fire-and-forget
 * delay.
 */
using System;

namespace Zenvabex.API.Uds.Transport
{
    public interface IUdsTransportConfiguration
    {
        TimeSpan P2BusDelay { get; set; }

        TimeSpan FireAndForgetDelay { get; set; }
    }
}
