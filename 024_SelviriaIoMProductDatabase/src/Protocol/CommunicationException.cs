/*
 * Exception for communication failures. Each of its three constructors passes the same fixed code
 * to ErrorCodedException, optionally with a message and an inner exception, so handlers can tell
 * these failures apart by code.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Selviria.IoM.AppFramework.Core.ErrorHandling;

namespace Selviria.IoM.ProductDatabase.Protocol
{
    [ExcludeFromCodeCoverage]
    public sealed class CommunicationException : ErrorCodedException
    {
        private const int CommunicationErrorCode = 5001;

        public CommunicationException()
            : base(CommunicationErrorCode)
        {
        }

        public CommunicationException(string message)
            : base(message, CommunicationErrorCode)
        {
        }

        public CommunicationException(string message, Exception innerException)
            : base(message, CommunicationErrorCode, innerException)
        {
        }
    }
}
