/*
 * Defines a sealed exception type deriving directly from Exception, with the three usual
 * constructors that pass message and inner exception straight to the base class; it is excluded
 * from code coverage.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SpreaderToolbox.MQTT
{
    /// <summary> https://docs.microsoft.com/de-de/dotnet/api/system.exception#the-exception-class-hierarchy</summary>
    [ExcludeFromCodeCoverage]
    public sealed class IncorrectImplementationException : Exception
    {
        public IncorrectImplementationException()
        {
        }

        public IncorrectImplementationException(string? message) : base(message)
        {
        }

        public IncorrectImplementationException(string? message, Exception? innerException) : base(message, innerException)
        {
        }
    }
}
