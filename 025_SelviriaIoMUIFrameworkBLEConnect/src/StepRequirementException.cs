/*
 * An InvalidOperationException subtype with only the three usual constructors, each passing its
 * arguments straight to the base class.
 */
using System;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    internal sealed class StepRequirementException : InvalidOperationException
    {
        public StepRequirementException()
        {
        }

        public StepRequirementException(string message) : base(message)
        {
        }

        public StepRequirementException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
