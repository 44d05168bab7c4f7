using System;
using System.Threading.Tasks;

namespace Zenvabex.API.Can
{
    /// <summary>
    /// Access the CAN hardware. Logging and own IO access for spezial hardware can directly be used with this class.
    /// But also CanClient uses this class to execute the IO. 
    /// CAUTION: Think if you want to use this or the CanClient. IO is only possible when initializing this object.
    /// CAUTION: This object is for our internal usage. Please use CanClient for all customer applications.
    /// </summary>
    public interface ICanHardware : IDisposable
    {
        /// <summary>
        /// Indicates if the driver is supporting CAN-FD. Must be called after Init()!
        /// </summary>
        bool IsCanFdSupported { get; }

        /// <summary>
        /// Indicates if the driver is initialized. Means that IO functionality can be used.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Indciates if the device supports the transmit delay feature.
		/// Not all devices support the transmission delay.
		/// Mostly all drivers that are emulating an ECU behavior.
        /// This value must be set after calling Init().
        /// </summary>
        bool IsInterFrameDelaySupported { get; }

        /// <summary>
        /// Deinitialize the driver.
        /// </summary>
        Task DeinitAsync();

        /// <summary>
        /// Is initializing the driver using a predefined configuration. 
        /// Many tasks will be executed (new thread, registering to dll hooks)...
        /// </summary>
        void Init();
    }
}
