namespace SpreaderToolbox.Spreading.Models
{
    /// <summary>
    /// The suspected state of an ArgusXT device. If the state is not
    /// either ACTIVE or STORED it can be deduced to be OFF.
    /// </summary>
    public enum ArgusXtState
    {
        /// <summary>
        /// An internal state which is only used as default state and should never be seen
        /// by anyone using or implementing this library/application.
        /// </summary>
        UNKNOWN,

        /// <summary>
        /// The device is active and in motion.
        /// </summary>
        ACTIVE,
        
        /// <summary>
        /// The device is in motion but turned off. It can be activated
        /// by restarting it.
        /// </summary>
        STORED,
        
        /// <summary>
        /// The device is neither active nor stored, i.e. not active remotely by an app or any
        /// other application including user interactions.
        /// </summary>
        OFF
    }
}
