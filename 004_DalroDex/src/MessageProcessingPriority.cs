namespace DalroDex
{
    /// <summary>
    /// How urgently a CAN client should handle a frame, from lowest to highest.
    /// </summary>
    public enum MessageProcessingPriority
    {
        LowPriority,
        HighPriority,
        HIGHEST_PRIO
    }
}
