using System;
using Selviria.IoM.AppFramework.Core.ErrorHandling;

namespace Selviria.IoM.AppFramework.Core.Configuration
{
    /// <summary>
    /// A configuration that is missing or holds a value its section refuses.
    /// </summary>
    public class ConfigurationException : ErrorCodedException
    {
        public ConfigurationException(string message, int errorCode) : base(message, errorCode) {}

        public ConfigurationException(string message, int errorCode, Exception innerException) : base(message, errorCode, innerException) {}
    }

    /// <summary>
    /// The error codes of <see cref="ConfigurationException"/>.
    /// </summary>
    public static class ConfigurationErrorCode
    {
        public const int SECTION_NOT_FOUND = 1000;
        public const int PROPERTY_VALIDATION_ERROR = 1001;
    }
}
