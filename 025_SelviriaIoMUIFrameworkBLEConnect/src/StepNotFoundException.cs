using System;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    /// <summary>
    /// Exception to be thrown when step not found
    /// </summary>
    internal sealed class StepNotFoundException : InvalidOperationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public StepNotFoundException() : base()
        {
        }

        /// <summary>
        /// Constructor with message
        /// </summary>
        public StepNotFoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructor with message
        /// </summary>
        public StepNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
