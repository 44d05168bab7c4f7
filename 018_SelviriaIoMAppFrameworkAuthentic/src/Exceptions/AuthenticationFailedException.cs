/*
 * Exception type with the three usual constructors, raised when authentication does not succeed;
 * the optional inner exception keeps the underlying cause.
 */
using System;

namespace Selviria.IoM.AppFramework.Authentication.Exceptions
{
    public sealed class AuthenticationFailedException : Exception
    {
        public AuthenticationFailedException()
        {
        }

        public AuthenticationFailedException(string message) : base(message)
        {
        }

        public AuthenticationFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
