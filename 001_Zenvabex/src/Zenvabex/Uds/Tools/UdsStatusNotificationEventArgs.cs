/*
 * Holds a status text together with the local time at which the event arguments were created, so
 * it can be passed as event data.
 */
using Zenvabex.API.ISO15765overJ1939;
using Zenvabex.API.J1939;
using System;

namespace Zenvabex.Uds.Tools
{
    public class UdsStatusNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// Status-Text
        /// </summary>
        public UdsStatusNotificationEventArgs(string text)
        {
            Status = text;
            // DateTime.Now is local time and is taken once here, so Timestamp marks when the
            // arguments were created, not when a handler reads them.
            Timestamp = DateTime.Now;
        }

        /// <summary>
        /// Status-Text
        /// </summary>
        public string Status { get; private set; }

        /// <summary>
        /// Timestamp-Text
        /// </summary>
        public DateTime Timestamp { get; private set; }
    }
}
