namespace SpreaderToolbox.Spreading.Models
{
    /// <summary>
    /// Represents the granular steps for changing the current spread process, i.e. which diary
    /// is considered to be spread in the near future.
    /// </summary>
    public enum CurrentSpreadProcessChange
    {
        /// <summary>
        /// Nothing happened. The current spread process remains untouched.
        /// </summary>
        NONE,
        
        /// <summary>
        /// The current spread process has been configured in the cloud.
        /// </summary>
        SYNCED,
        
        /// <summary>
        /// The current spread process has been configured in the cloud but without acknowledgement in the very moment.
        /// Hence the state of the target device may not confirm it.
        /// </summary>
        SYNCED_UNACKNOWLEDGED,
        
        /// <summary>
        /// The current spread process could not be configured in the cloud.
        /// </summary>
        SYNC_FAILED,
        
        /// <summary>
        /// The diary is the current spread process and its state has been configured within the spread system. The
        /// method SpreadSystem.QuerySpreadProcessState() should return ACTIVE_ACKNOWLEDGED now. It has been acknowledged 
        /// too. A second operation is not necessary.
        /// </summary>
        ACTIVATED_ACKNOWLEDGED,
        
        /// <summary>
        /// The diary is the current spread process and its state has been configured within the spread system. The
        /// method SpreadSystem.QuerySpreadProcessState() should return ACTIVE_ACKNOWLEDGED but it has not be acknowledged
        /// yet. A check of QuerySpreadProcessState() can be superseded as alternative.
        /// </summary>
        ACTIVATED_UNACKNOWLEDGED,
        
        /// <summary>
        /// The diary is the current spread process but its state could not be configured within the spread system as
        /// the machine is connected with different terminal and the machine rejected the operation.
        /// </summary>
        REJECTED,
        
        /// <summary>
        /// The diary is the current spread process but its state could not be configured within the spread system as
        /// the machine is not connected. Besides that the state of the machine can be unknown.
        /// </summary>
        DISCONNECTED,
    }
}
