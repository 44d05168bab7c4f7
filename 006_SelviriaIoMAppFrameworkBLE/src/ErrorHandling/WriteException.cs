using Selviria.IoM.AppFramework.Core.ErrorHandling;

namespace Selviria.IoM.AppFramework.BLE.ErrorHandling
{
    /// <summary>
    /// A command that could not be written to the adapter or that the adapter refused, reported with
    /// a numeric error code through ErrorCodedException.
    /// </summary>
    public class WriteException : ErrorCodedException
    {
        public WriteException(string message, int errorCode, System.Exception? innerException) : base(message, errorCode, innerException) {}
    }
}
