namespace Zenvabex.API.Can
{
    /// <summary>
    /// CAN baudrates.
    /// </summary>
    public enum BAUD_RATE
    {
        /// <summary>
        /// 1Mbit CAN high speed baudrate.
        /// </summary>
        BAUD_1M = 0,
        /// <summary>
        /// 500Kbit CAN high speed baudrate.
        /// </summary>
        BAUD_500K = 1,
        /// <summary>
        /// 250Kbit CAN high speed baudrate.
        /// </summary>
        BAUD_250K = 2,
        /// <summary>
        /// 125Kbit CAN high speed baudrate.
        /// </summary>
        BAUD_125K = 3,
        /// <summary>
        /// 100Kbit CAN low speed baudrate.
        /// </summary>
        BAUD_100K = 4,
    }
}
