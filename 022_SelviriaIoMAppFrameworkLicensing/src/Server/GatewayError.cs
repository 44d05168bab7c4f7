/*
 * Failure value of a gateway call: a status category, a readable message and optionally the
 * exception behind it.
 */
using System;

namespace Selviria.IoM.AppFramework.Licensing.Server
{
    internal sealed class GatewayError
    {
        /// <inheritdoc cref="GatewayError(GatewayStatusCode, string, Exception)" />
        public GatewayError(GatewayStatusCode status, Exception exception) : this(status, exception.Message, exception) { }

        /// <summary>
        /// Lets the caller supply its own message, as DeriveGatewayError does for error lists and
        /// the machine-not-found case.
        /// </summary>
        public GatewayError(GatewayStatusCode status, string message, Exception? exception = null)
        {
            Status = status;
            Message = message;
            Exception = exception;
        }

        public GatewayStatusCode Status { get; }

        public string Message { get; }

        public Exception? Exception { get; }
    }
}
