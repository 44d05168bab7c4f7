namespace SpreaderToolbox.Enum
{
    public enum ConnectionQualityState
    {
        /// <summary>
        /// DISCONNECTED is 0, so an uninitialised field of this type reads as DISCONNECTED.
        /// </summary>
        DISCONNECTED,
        CONNECTING, // BLE Connection is established but not ready to read/send
        GOOD,
        OK,
        BAD
    }
}
