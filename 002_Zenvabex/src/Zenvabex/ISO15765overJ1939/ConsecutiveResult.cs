namespace Zenvabex.ISO15765overJ1939
{
    /// <summary>
    /// State a MultiPartMessageToReceive can be in after adding of a data frame.
    /// </summary>
    public enum ConsecutiveResult
    {
        /// <summary>
        /// The message has got all its data and is complete
        /// </summary>
        DataComplete,

        /// <summary>
        /// More data is needed to complete the message
        /// </summary>
        DataAdded,
    }
}
