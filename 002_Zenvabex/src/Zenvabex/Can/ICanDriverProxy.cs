using System;

namespace Zenvabex.Can
{
    /// <summary>
    /// A proxy/delegation object to the current valid CAN hardware. Once initialized, this reference will not change depending on if the actual hardware instance changes.
    /// Implemented classes ensure that all messages are delegated to actual, current hardware instance. Used to avoid using invalid hardware instance if the
    /// hardware instance has to be newly instanced for some reason (since initial reference has got invalid AddressCliam and so on).
    /// </summary>
    public interface ICanDriverProxy : ICanDriver, IDisposable
    {
        /// <summary>
        /// Sets the CAN driver to delegate to.
        /// </summary>
        void SetCanDriverToUse(ICanDriver canDriver);
    }
}
