using System;
using System.Diagnostics.CodeAnalysis;

namespace SpreaderToolbox.Synchronization.Entities.Strategies {
    /// <summary>
    /// Specialized exception that is thrown when no strategies are registered.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class MissingStrategiesException : Exception {
        /// <summary>
        /// See <see cref="Exception.Exception()"/>.
        /// </summary>
        public MissingStrategiesException() { }

        /// <summary>
        /// See <see cref="Exception.Exception(String)"/>.
        /// </summary>
        public MissingStrategiesException(string message)
            : base(message) { }

        /// <summary>
        /// See <see cref="Exception.Exception(String, Exception)"/>.
        /// </summary>
        public MissingStrategiesException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
