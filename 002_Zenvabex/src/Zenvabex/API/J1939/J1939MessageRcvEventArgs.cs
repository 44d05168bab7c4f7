using System;

namespace Zenvabex.API.J1939
{
    /// <summary>
    /// This arguments class is used for the J1939MsgRcv event on the IJ1939Client.
    /// </summary>
    public class J1939MessageRcvEventArgs : EventArgs
    {
        /// <summary>
        /// The j1939Message.
        /// </summary>
        public J1939Message Message { get; private set; }

        /// <summary>
        /// A null message is rejected here, so handlers can rely on Message being set.
        /// </summary>
        public J1939MessageRcvEventArgs(J1939Message j1939Message)
		{
            if (j1939Message == null)
            {
                throw new ArgumentNullException(nameof(j1939Message));
            }

            Message = j1939Message;
        }
    }
}
