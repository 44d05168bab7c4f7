using System;

namespace Zenvabex.API.Logging
{

    /// <summary>
    /// Used for the Logger and all logging clients.
    /// </summary>
    public enum Severity
    {
        /// <summary>
        /// This is the most critical one, if you are not able to get a flawless logging for this this type potentially the whool logging is 
        /// not available. This should be enabled on a productive system.
        /// </summary>
        FATAL, 
        /// <summary>
        /// This type is only for errors in you code that shall be fixed. Use this or warn for tracking critical situations which shall be examined.
        /// </summary>
        ERROR, 
        /// <summary>
        /// This type is used for yellow warnings which shall be handled. Use this or error for tracking critical situations which shall be examined.
        /// </summary>
        WARNING,
        /// <summary>
        /// This type is used to get interesting logging data anytime. Must not be a sign of a critical situation.
        /// </summary>
        DEBUG, 
        /// <summary>
        /// This type is used to get interesting logging data anytime. Must not be a sign of a critical situation.
        /// </summary>
        INFO, 
        /// <summary>
        /// This is the most detailed level, this shall not be used on a productive system.
        /// </summary>
        TRACE
    }

    /// <summary>
    /// Used to differ between different logging implementations.
    /// </summary>
    public enum LoggerType
    {
        /// <summary>
        /// Selects which logging implementation and target file a call goes to; DEFAULT_LOGGING is
        /// the default for every log method.
        /// </summary>
        EXTENDED_LOGGING,
        DEFAULT_LOGGING,

        // Categories the library and its hosts log under.
        System, Other, Stack, Trc, TRACE, File, IN_FILE, DATA, BIN, SHORT,
        Network, NetworkHandling, ProtocolHandling, Uds, UdsTool
    }

    /// <summary>
    /// A Logging client.
    /// </summary>
    public interface ILogger : IDisposable
    {
        /// <summary>
        /// Log directory path.
        /// </summary>
        string LogFileDirectoryPath { get; set; }

        /// <summary>
        /// Log file name.
        /// </summary>
        string LogFileName { get; set; }

        /// <summary>
        /// Get the target filename.
        /// </summary>
        string GetTargetFilename(LoggerType loggerType);

        /// <summary>
        /// Outputs the provided message with related TAG as debug message to the corresponding sink(s). 
        /// </summary>
        /// <param name="tag">TAG for more details</param>
        /// <param name="msg">The message to be logged.</param>
        /// <param name="loggerType">Defines the logging type.</param>
        void Debug(string tag, string msg, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message with related TAG as debug message to the corresponding sink(s). 
        /// </summary>
        /// <param name="tag">TAG for more details</param>
        /// <param name="msg">A formattable string. The actually logging message is defined by SetLogLevel</param>
        /// <param name="loggerType">Defines the logging type.</param>
        /// <exception cref="ArgumentException"></exception>
        void Debug(string tag, string msg, Exception ex, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message as debug message to the corresponding sink(s).
        /// </summary>
        /// <param name="msg">The message to be logged.</param>
        /// <param name="loggerType">Defines the logging type.</param>
        void Debug(string msg, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message as debug message to the corresponding sink(s).
        /// </summary>
        /// <param name="msg">A formattable string. The actually logging message is defined by SetLogLevel</param>
        /// <param name="loggerType">Defines the logging type.</param>
        /// <exception cref="ArgumentException"></exception>
        void Debug(string msg, Exception ex, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);
        
        /// <summary>
        /// Outputs the provided message with related TAG as error message to the corresponding sink(s). 
        /// </summary>
        /// <param name="tag">TAG for more details</param>
        /// <param name="msg">The message to be logged.</param>
        /// <param name="loggerType">Defines the logging type.</param>
        void Error(string tag, string msg, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message with related TAG as error message to the corresponding sink(s). 
        /// </summary>
        /// <param name="tag">TAG for more details</param>
        /// <param name="msg">A formattable string. The actually logging message is defined by SetLogLevel</param>
        /// <param name="loggerType">Defines the logging type.</param>
        /// <exception cref="ArgumentException"></exception>
        void Error(string tag, string msg, Exception ex, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message as error message to the corresponding sink(s).
        /// </summary>
        /// <param name="msg">The message to be logged.</param>
        /// <param name="loggerType">Defines the logging type.</param>
        void Error(string msg, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message as error message to the corresponding sink(s).
        /// </summary>
        /// <param name="msg">A formattable string. The actually logging message is defined by SetLogLevel</param>
        /// <param name="loggerType">Defines the logging type.</param>
        /// <exception cref="ArgumentException"></exception>
        void Error(string msg, Exception ex, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message with related TAG as fatal message to the corresponding sink(s). 
        /// </summary>
        /// <param name="tag">TAG for more details</param>
        /// <param name="msg">The message to be logged.</param>
        /// <param name="loggerType">Defines the logging type.</param>
        void Fatal(string tag, string msg, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message with related TAG as fatal message to the corresponding sink(s). 
        /// </summary>
        /// <param name="tag">TAG for more details</param>
        /// <param name="msg">A formattable string. The actually logging message is defined by SetLogLevel</param>
        /// <param name="loggerType">Defines the logging type.</param>
        /// <exception cref="ArgumentException"></exception>
        void Fatal(string tag, string msg, Exception ex, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message to the corresponding sink(s) as fatal message.
        /// </summary>
        /// <param name="msg">The message to be logged.</param>
        /// <param name="loggerType">Defines the logging type.</param>
        void Fatal(string msg, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message to the corresponding sink(s) as fatal message.
        /// </summary>
        /// <param name="msg">A formattable string. The actually logging message is defined by SetLogLevel</param>
        /// <param name="loggerType">Defines the logging type.</param>
        /// <exception cref="ArgumentException"></exception>
        void Fatal(string msg, Exception ex, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message with related TAG as info message to the corresponding sink(s). 
        /// </summary>
        /// <param name="tag">TAG for more details</param>
        /// <param name="msg">The message to be logged.</param>
        /// <param name="loggerType">Defines the logging type.</param>
        void Info(string tag, string msg, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message with related TAG as info message to the corresponding sink(s). 
        /// </summary>
        /// <param name="tag">TAG for more details</param>
        /// <param name="msg">A formattable string. The actually logging message is defined by SetLogLevel</param>
        /// <param name="loggerType">Defines the logging type.</param>
        /// <exception cref="ArgumentException"></exception>
        void Info(string tag, string msg, Exception ex, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message as info message to the corresponding sink(s).
        /// </summary>
        /// <param name="msg">The message to be logged.</param>
        /// <param name="loggerType">Defines the logging type.</param>
        void Info(string msg, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message as info message to the corresponding sink(s).
        /// </summary>
        /// <param name="msg">A formattable string. The actually logging message is defined by SetLogLevel</param>
        /// <param name="loggerType">Defines the logging type.</param>
        /// <exception cref="ArgumentException"></exception>
        void Info(string msg, Exception ex, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Sets the minimum log level for the normal logging device.
        /// This value will be changed automatically according to the CAN Multi Trace.
        /// This function can be used after initialization of the logging device.
        /// </summary>
        void SetMinimumNormalLogLevel(Severity severity);

        /// <summary>
        /// Start logging with a predefined log file path. Logging begins #LOGGING_DEFAULT_WAIT_TIME_FOR_ENV_READY milisecond after starting Logger Device. 
        /// If you want something to be logged directly it must be used in this time.
        /// </summary>
        /// <param name="logFilePath">Absolute log file path.</param>
        /// <param name="severity">Logging severity (log all msg on an upper log level)</param>
        /// <returns>Returns false in case of crucial issues like log path not existing or exisitng environment not yet finished.</returns>
        bool Start(string logFilePath, Severity severity);

        /// <summary>
        /// Start logging with default log file path (logging combination). Logging begins #LOGGING_DEFAULT_WAIT_TIME_FOR_ENV_READY milisecond after starting Logger Device. 
        /// If you want something to be logged directly it must be used in this time.
        /// </summary>
        /// <returns>Returns false in case of crucial issues like log path not existing or exisitng environment not yet finished.</returns>
        bool Start(Severity severity);

        /// <summary>
        /// Stops logging. After this process no more msgs can be sent to the logger device until a new start.
        /// </summary>
        void Stop();

        /// <summary>
        /// Outputs the provided message with related TAG as warning message to the corresponding sink(s). 
        /// </summary>
        /// <param name="tag">TAG for more details</param>
        /// <param name="msg">The message to be logged.</param>
        /// <param name="loggerType">Defines the logging type.</param>
        void Warn(string tag, string msg, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message with related TAG as warning message to the corresponding sink(s). 
        /// </summary>
        /// <param name="tag">TAG for more details</param>
        /// <param name="msg">A formattable string. The actually logging message is defined by SetLogLevel</param>
        /// <param name="loggerType">Defines the logging type.</param>
        /// <exception cref="ArgumentException"></exception>
        void Warn(string tag, string msg, Exception ex, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message as warning message to the corresponding sink(s).
        /// </summary>
        /// <param name="msg">The message to be logged.</param>
        /// <param name="loggerType">Defines the logging type.</param>
        void Warn(string msg, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);

        /// <summary>
        /// Outputs the provided message as warning message to the corresponding sink(s).
        /// </summary>
        /// <param name="msg">A formattable string. The actually logging message is defined by SetLogLevel</param>
        /// <param name="loggerType">Defines the logging type.</param>
        /// <exception cref="ArgumentException"></exception>
        void Warn(string msg, Exception ex, LoggerType loggerType = LoggerType.DEFAULT_LOGGING);
    }
}
