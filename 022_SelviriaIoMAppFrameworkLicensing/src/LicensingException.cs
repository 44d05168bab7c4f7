/*
 * Exception for licensing failures that can carry a nullable gateway status code: three
 * constructors set it, and the three without that parameter leave it null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Selviria.IoM.AppFramework.Licensing.Server;

namespace Selviria.IoM.AppFramework.Licensing
{
    [ExcludeFromCodeCoverage]
    public sealed class LicensingException : Exception
    {
        public LicensingException() { }

        public LicensingException(String message) : base(message) { }

        public LicensingException(String message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Sets no message, so the base Exception default message applies and only the status code
        /// is recorded.
        /// </summary>
        public LicensingException(GatewayStatusCode? gatewayStatusCode)
        {
            GatewayStatusCode = gatewayStatusCode;
        }

        public LicensingException(String message, GatewayStatusCode? gatewayStatusCode) : base(message)
        {
            GatewayStatusCode = gatewayStatusCode;
        }

        public LicensingException(String message, Exception innerException, GatewayStatusCode? gatewayStatusCode) : base(message, innerException)
        {
            GatewayStatusCode = gatewayStatusCode;
        }

        /// <summary>
        /// Read-only after construction; it is null when no code, or a null code, was passed.
        /// </summary>
        public GatewayStatusCode? GatewayStatusCode { get; }
    }
}
