namespace Zenvabex.API.Can
{
    /// <summary>
    /// Represents the resolution supported by the driver. This enumeration is based on
    /// the actually availabe drivers, so there are no exact numbers.
    /// </summary>
    public enum InterFrameDelayTimeResolution
    {
        /// <summary>
        /// The smallest supported value is 1ms.
        /// </summary>
        MILLISECONDS,
        /// <summary>
        /// The smallest supported value is 100us.
        /// </summary>
        MICROSECONDS,
        /// <summary>
        /// Because the resolution is based on the available drivers only, they must be evaulated first.
        /// </summary>
        RESOLUTION_UNKNOWN_DRIVER_NOT_INITIALIZED
    }

    /// <summary>
    /// Client that allows to send messages with a delay time added.
    /// </summary>
    public interface IInterFrameDelayProvider
    {
        /// <summary>
        /// The inter frame delay time in us. If this value is set to 0 (default) the message is
        /// sent directly to the device. Otherwise inter frame delay is added.
        /// </summary>
        uint MinInterFrameDelayInMicroSec { get; set; }

        /// <summary>
        /// Reading this property will show the supported delay
        /// resolution. In case the driver was not evaluated a exception will be thrown.
        /// </summary>
        InterFrameDelayTimeResolution SupportedInterFrameDelayResolution { get; }

        /// <summary>
        /// Sets that delay for all messages that are send.
        /// This method shall be used if you are switching the delay.
        /// CAUTION: To send the last delay message with the old delay value, we have to wait until
        ///          this last message was send. This is, because the driver may be send it immediatly, 
        ///          because of the frame cache.
        /// </summary>
        void SetInterFrameDelay(uint delayInMicroSeconds);
    }
}
