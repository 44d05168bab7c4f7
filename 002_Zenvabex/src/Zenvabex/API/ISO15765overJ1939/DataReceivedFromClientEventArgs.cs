using System;
using Zenvabex.API.J1939;

namespace Zenvabex.API.ISO15765overJ1939
{
    /// <summary>
    /// Event arguments for the data received event.
    /// </summary>
    public class DataReceivedFromClientEventArgs : EventArgs
    {
        /// <summary>
        /// The data command.
        /// </summary>
        public J1939Message CurrentlyReceivedMessagePart { get; private set; }

        /// <summary>
        /// Initialize the arguments for the data received event.
        /// </summary>
        public DataReceivedFromClientEventArgs(J1939Message j1939Message)
        {
            // No null check here, unlike J1939MessageRcvEventArgs, so handlers may receive a null
            // part.
            CurrentlyReceivedMessagePart = j1939Message;
        }
    }
}
