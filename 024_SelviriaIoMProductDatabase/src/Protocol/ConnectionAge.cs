using System;

namespace Selviria.IoM.ProductDatabase.Protocol
{
    /// <summary>
    /// Functions to calculate the last connectivity from and to the connectionAge field of the MessageAcknowledgement
    /// </summary>
    internal sealed class ConnectionAge
    {
        private const ushort MAXVALUE = 0xFFFF;

        /// <summary>
        /// Returns the approximate timestamp of the last message that was received from the server for the given value of the connectionAge field.
        /// </summary>
        /// <param name="connectionAge">The connection age value from the MessageAcknowledgement</param>
        /// <returns>Timestamp in UTC</returns>
        public static DateTimeOffset? ToLastConnectivityAt(ushort connectionAge)
        {
            // 0xFFFF is the marker for "no connectivity known" and maps to null rather than a time
            // about 18 hours ago.
            if (connectionAge == MAXVALUE)
            {
                return default;
            }

            // Example: a value of 30 gives the current UTC time minus 30 seconds.
            return DateTimeOffset.UtcNow - TimeSpan.FromSeconds(connectionAge);
        }

        /// <summary>
        /// Returns the approximate number of seconds that ago was the last connectivity with the server
        /// </summary>
        /// <param name="lastConnectivityAt">The server timestamp as received by <see cref="ToLastConnectivityAt(ushort)"/></param>
        /// <returns>The number of seconds since the last connectivity</returns>
        public static ushort FromLastConnectivityAt(DateTimeOffset? lastConnectivityAt)
        {
            if (lastConnectivityAt is null)
            {
                return MAXVALUE;
            }

            // The inverse of ToLastConnectivityAt: a timestamp 90.7 seconds ago yields 90, since
            // the cast truncates the fraction.
            var seconds = (DateTimeOffset.UtcNow - lastConnectivityAt.Value).TotalSeconds;
            // Ages beyond the range saturate at 0xFFFF, which readers then treat as unknown
            // connectivity.
            if (seconds > MAXVALUE)
            {
                return MAXVALUE;
            }
            // A timestamp in the future, such as from clock skew, is clamped to zero.
            if (seconds < 0)
            {
                return 0;
            }

            return (ushort)seconds;
        }
    }
}
