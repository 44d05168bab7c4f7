using System;

namespace RalroRex
{
    /// <summary>
    /// Indicates a J1939Client exception.
    /// </summary>
    public class J1939ClientException : Exception
    {
        /// <summary>
        /// Gets the kind of the exception.
        /// </summary>
        public KIND Kind
        {
            get;
            // The setter is internal, so only this assembly can change the kind after
            // construction.
            internal set;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="J1939ClientException"/> class.
        /// </summary>
        /// <param name="kind">The kind.</param>
        /// <param name="msg">The message.</param>
        internal J1939ClientException(KIND kind, string msg) : base($"{kind.ToString()}: {msg}")
        {
            // The base message already starts with the kind name, e.g. "MESSAGE_TOO_LARGE: text",
            // so callers can branch on Kind without parsing it.
            Kind = kind;
        }

        /// <summary>
        /// The kind of the exception.
        /// </summary>
        public enum KIND
        {
            /// <summary>
            /// Indicates a bus initialisation error e.g. port blocked.
            /// </summary>
            CAN_INIT_ERROR,

            /// <summary>
            /// Indicates a message with size > 1785 was tried to send
            /// </summary>
            MESSAGE_TOO_LARGE,

            /// <summary>
            /// Indicates a transport packaging issue
            /// </summary>
            TRANSPORT_INVALID_STATE,
        };
    }
}
