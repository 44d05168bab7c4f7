/*
 * Exception type with the three standard constructors, marking a failure to load a profile; the
 * inner exception carries the cause.
 */
using System;

namespace Selviria.IoM.AppFramework.Authentication.Exceptions
{
    public sealed class ProfileLoadException : Exception
    {
        public ProfileLoadException()
        {
        }

        public ProfileLoadException(string message) : base(message)
        {
        }

        public ProfileLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
