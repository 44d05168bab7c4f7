using System;

namespace Selviria.IoM.AppFramework.Core.ErrorHandling
{
    /// <summary>
    /// An exception that carries a numeric code telling its kind of failure.
    /// </summary>
    public class ErrorCodedException : Exception
    {
        public ErrorCodedException(int errorCode) => ErrorCode = errorCode;

        public ErrorCodedException(string message, int errorCode) : base(message) => ErrorCode = errorCode;

        public ErrorCodedException(string message, int errorCode, Exception innerException) : base(message, innerException) => ErrorCode = errorCode;

        public int ErrorCode { get; }
    }
}
