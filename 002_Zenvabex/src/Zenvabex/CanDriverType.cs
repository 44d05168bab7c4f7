namespace Zenvabex
{
    /// <summary>
    /// Different CAN device types.
    /// </summary>
    public enum CanDriverType
    {
        // Never change the assignment, the internal server also use this infomation!
        Other         = 0,
        /// <summary>
        /// Use Peak CAN driver.
        /// </summary>
        PeakCan       = 1,
        /// <summary>
        /// Use Linux socket CAN driver.
        /// </summary>
        SocketCanLinux = 2
    }
}
