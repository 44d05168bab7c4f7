namespace Zenvabex.API.Can
{
    /// <summary>
    /// Settings for a CAN driver; a configuration is checked against a driver type with
    /// IsConfigurationOfDriver before use.
    /// </summary>
    public interface ICanDriverConfiguration
    {
        /// <summary>
        /// The CAN baudrate. 
        /// </summary>
        /// <remarks>
        /// Be aware that this value may be not supported by the CAN driver internal list of baudrates.
        /// </remarks>
        BAUD_RATE BaudRate { get; set; }

        /// <summary>
        /// The hardware CAN channel.
        /// </summary>
        string Channel { get; set; }

        /// <summary>
        /// Indiciates if the driver shall not be deinitialized cased by bus errors.
        /// </summary>
        bool IgnoreBusErrors { get; set; }

        /// <summary>
        /// Indicates if this configuration can be used for a client with the given device type.
        /// </summary>
        /// <param name="canDriverType">Configuration type to check.</param>
        bool IsConfigurationOfDriver(CanDriverType canDriverType);
    }
}
