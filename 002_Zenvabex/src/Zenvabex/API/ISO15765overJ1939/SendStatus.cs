namespace Zenvabex.API.ISO15765overJ1939
{
    /// <summary>
    /// Status after sending a transmission.
    /// </summary>
    public enum SendStatus
    {
        /// <summary>
        /// Transmission complete.
        /// </summary>
        Complete = 0,
        /// <summary>
        /// A network timeout has occurred (no response from receiver)
        /// </summary>
        ErrorTimeout = 1,
        /// <summary>
        /// Receiver can not receive the requested amount of data
        /// </summary>
        ErrorOverflow = 2,
        /// <summary>
        /// An unknown flow status was received
        /// </summary>
        ErrorUnknownFlowStatus = 3
    }
}
