/*
 * Exception type with the three standard constructors, for a server reply that cannot be used,
 * optionally wrapping the underlying error.
 */
using System;

namespace Selviria.IoM.AppFramework.Authentication.Exceptions
{
    public sealed class ServerResponseException : Exception
    {
        public ServerResponseException()
        {
        }

        public ServerResponseException(string message) : base(message)
        {
        }

        public ServerResponseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
