using System;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    /// <summary>
    /// Exception to be thrown when trying to have duplicate element stored into some collection but not allowed to do so
    /// </summary>
    internal sealed class DuplicateEntryException : InvalidOperationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DuplicateEntryException() : base()
        {
        }

        /// <summary>
        /// Constructor with message
        /// </summary>
        public DuplicateEntryException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructor with message
        /// </summary>
        public DuplicateEntryException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
