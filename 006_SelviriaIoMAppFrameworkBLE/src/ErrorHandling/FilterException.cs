/*
 * Exception type for filter errors that carries an integer error code through ErrorCodedException;
 * each of its constructors only passes its arguments to the base.
 */
using Selviria.IoM.AppFramework.Core.ErrorHandling;

namespace Selviria.IoM.AppFramework.BLE.ErrorHandling
{
    public class FilterException : ErrorCodedException
    {
        public FilterException(int errorCode) : base(errorCode) {}

        public FilterException(string message, int errorCode) : base(message, errorCode) {}

        public FilterException(string message, int errorCode, System.Exception innerException) : base(message, errorCode, innerException) {}
    }
}
