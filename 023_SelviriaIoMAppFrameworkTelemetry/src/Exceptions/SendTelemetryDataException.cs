using System;
using System.Net;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Exceptions
{
    /// <summary>
    /// A delivery to the telemetry endpoint failed: answered with StatusCode, or not answered at all
    /// (the cause is then the inner exception and StatusCode is null).
    /// </summary>
    public sealed class SendTelemetryDataException : Exception
    {
        public SendTelemetryDataException(string message, HttpStatusCode statusCode)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public SendTelemetryDataException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public HttpStatusCode? StatusCode { get; }
    }
}
