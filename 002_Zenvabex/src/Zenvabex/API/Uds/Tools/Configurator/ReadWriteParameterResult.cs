using System;
using Zenvabex.API.Uds.DID;

namespace Zenvabex.API.Uds.Tools.Configurator
{
    /// <summary>
    /// Every property is set only in the constructors and the setters are private, so a result does
    /// not change after it is created.
    /// </summary>
    public class ReadWriteParameterResult
    {
        /// <summary>
        /// Create an instance of ReadWriteParameterResult with an exception
        /// </summary>
        /// <param name="parameter">Configuration parameter</param>
        /// <param name="status">Status of the reading/writing</param>
        /// <param name="exception">Exception</param>
        public ReadWriteParameterResult(ConfigurationParameter parameter, CONFIG_RESULT status, Exception exception)
        {
            // No argument is checked here, so a null parameter is stored as is.
            Parameter = parameter;
            Status = status;
            // Null when built with the two-argument constructor. Nothing here ties the exception
            // to Status, so either can be set without the other.
            Exception = exception;
        }

        /// <summary>
        /// Create an instance of ReadWriteParameterResult without a exception
        /// </summary>
        /// <param name="parameter">Configuration parameter</param>
        /// <param name="status">Status of the reading/writing</param>
        public ReadWriteParameterResult(ConfigurationParameter parameter, CONFIG_RESULT status) :
            this(parameter, status, null)
        {
        }

        /// <summary>
        /// The configuration parameter inlcnluding the value
        /// </summary>
        public ConfigurationParameter Parameter
        { get; private set; }

        /// <summary>
        /// Reading/Writing status
        /// </summary>
        public CONFIG_RESULT Status
        { get; private set; }

        /// <summary>
        /// Reading/Writing exception when status is not NOERR
        /// </summary>
        public Exception Exception
        { get; private set; }
    }
}
