using System;

namespace Zenvabex.API.J1939
{
    /// <summary>
    /// Network manager settings; the extra waiting time is added on top of the address claim
    /// timing.
    /// </summary>
    public interface IJ1939NetworkManagerConfiguration
    {
		/// <summary>
		/// To add delay during address claim request switching.
		/// </summary>
		TimeSpan AddressClaimAdditionalWaitingTime { get; set; }
    }
}
