/*
 * Exception with no error code, derived directly from Exception; each constructor passes its
 * message and inner exception to the base unchanged.
 */
using System;

namespace Selviria.IoM.AppFramework.BLE.ErrorHandling
{
    public class OperationCanceledByUserException : Exception
    {
        public OperationCanceledByUserException() { }
        
        public OperationCanceledByUserException(string message) : base(message) { }
        
        public OperationCanceledByUserException(string message, Exception innerException) : base(message, innerException) { }
    }
}
