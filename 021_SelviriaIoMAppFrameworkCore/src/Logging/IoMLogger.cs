/*
 * Provides the legacy logging API. IoMLogger fans every call out to a list of ILoggingProvider
 * instances, and TaggedLogger wraps any IIoMLogger to supply a fixed tag plus one shortcut per
 * level. A new IoMLogger starts with a console message provider and a console exception provider,
 * so both kinds of call print something until those are removed. Each forwarding loop catches and
 * discards anything a provider throws, so one failing provider never stops the rest or reaches the
 * caller. The provider list is immutable and is replaced on every change, which lets a loop finish
 * over the list it started with.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Selviria.IoM.AppFramework.Core.Logging
{
    /// <summary>
    /// Abstract interface for a logging provider
    /// </summary>
    [Obsolete("Use Microsoft.Extensions.Logging.ILoggerFactory and Microsoft.Extensions.Logging.ILogger instead")]
    public interface ILoggingProvider
    {
        void ReportException(Exception ex);
        void ReportException(Exception ex, string key, string value);
        void ReportException(Exception ex, Dictionary<string, string> data);
        void WriteLogMessage(string tag, string message, LogLevel logLevel);
    }

    public enum LogLevel
    {
        /// <summary>
        /// Values start at 1. An undefined value such as 0 still passes through here, and
        /// CompatProvider maps it to None.
        /// </summary>
        DEBUG = 1,
        INFORMATION = 2,
        WARNING = 3,
        ERROR = 4,
        FATAL = 5
    }

    [Obsolete("Use Microsoft.Extensions.Logging.ILoggerFactory and Microsoft.Extensions.Logging.ILogger instead")]
    public interface IIoMLogger : ILoggingProvider
    {
        IEnumerable<ILoggingProvider> LoggingProviders { get; }
        void AddLoggingProvider(ILoggingProvider loggingProvider);
        void RemoveLoggingProvider(ILoggingProvider loggingProvider);
    }

    [Obsolete("Use Microsoft.Extensions.Logging.ILoggerFactory and Microsoft.Extensions.Logging.ILogger instead")]
    public class IoMLogger : IIoMLogger
    {
        /// <summary>
        /// Each Add or Remove swaps in a new array, so a loop already running keeps its own
        /// snapshot. A provider added meanwhile is skipped until the next call.
        /// </summary>
        private ImmutableArray<ILoggingProvider> loggingProviders = ImmutableArray<ILoggingProvider>.Empty;
        public IoMLogger()
        {
            AddLoggingProvider(new ConsoleLoggingProvider());
            AddLoggingProvider(new ExceptionConsoleLoggingProvider());
        }

        /// <summary>
        /// Returns the current array itself, so later Add or Remove calls do not change what a
        /// caller already holds.
        /// </summary>
        public IEnumerable<ILoggingProvider> LoggingProviders => loggingProviders;

        // Mutation Methods

        public void AddLoggingProvider(ILoggingProvider loggingProvider)
        {
            // Duplicates are kept, so adding the same provider twice makes it receive every call
            // twice.
            loggingProviders = loggingProviders.Add(loggingProvider);
        }

        public void RemoveLoggingProvider(ILoggingProvider loggingProvider)
        {
            // Removes only the first matching entry, using default equality. An absent provider
            // leaves the list unchanged.
            loggingProviders = loggingProviders.Remove(loggingProvider);
        }

        public void ReportException(Exception ex)
        {
            foreach (ILoggingProvider loggingProvider in loggingProviders)
            {
                try
                {
                    loggingProvider.ReportException(ex);
                }
                catch (Exception)
                {
                    // Ignore
                }
            }
        }

        public void ReportException(Exception ex, string key, string value)
        {
            foreach (ILoggingProvider loggingProvider in loggingProviders)
            {
                try
                {
                    loggingProvider.ReportException(ex, key, value);
                }
                catch (Exception)
                {
                    // Ignore
                }
            }
        }

        public void ReportException(Exception ex, Dictionary<string, string> data)
        {
            foreach (ILoggingProvider loggingProvider in loggingProviders)
            {
                // Any exception from a provider is swallowed here and the loop moves on. That
                // includes the one LINQ throws for a null dictionary in
                // ExceptionConsoleLoggingProvider.
                try
                {
                    loggingProvider.ReportException(ex, data);
                }
                catch (Exception)
                {
                    // Ignore
                }
            }
        }

        public void WriteLogMessage(string tag, string message, LogLevel logLevel)
        {
            foreach (ILoggingProvider loggingProvider in loggingProviders)
            {
                try
                {
                    loggingProvider.WriteLogMessage(tag, message, logLevel);
                }
                catch (Exception)
                {
                    // Ignore
                }
            }
        }
    }

    [Obsolete("Use Microsoft.Extensions.Logging.ILoggerFactory and Microsoft.Extensions.Logging.ILogger instead")]
    public class TaggedLogger : IIoMLogger
    {
        private readonly IIoMLogger logger;
        private readonly string logTag;

        public TaggedLogger(IIoMLogger logger, string logTag)
        {
            this.logger = logger;
            this.logTag = logTag;
        }

        public IEnumerable<ILoggingProvider> LoggingProviders => logger.LoggingProviders;

        public void ReportException(Exception ex)
        {
            logger.ReportException(ex);
        }

        public void ReportException(Exception ex, string key, string value)
        {
            logger.ReportException(ex, key, value);
        }

        public void ReportException(Exception ex, Dictionary<string, string> data)
        {
            logger.ReportException(ex, data);
        }

        public void WriteLogMessage(string tag, string message, LogLevel logLevel)
        {
            // An explicit tag passed here overrides logTag; only the two-argument overload below
            // applies logTag.
            logger.WriteLogMessage(tag, message, logLevel);
        }

        public void WriteLogMessage(string message, LogLevel logLevel)
        {
            WriteLogMessage(logTag, message, logLevel);
        }

        // Mutation Methods

        public void AddLoggingProvider(ILoggingProvider loggingProvider)
        {
            // Add and Remove on this wrapper change the wrapped logger, so every wrapper over the
            // same IoMLogger sees the change.
            logger.AddLoggingProvider(loggingProvider);
        }

        public void RemoveLoggingProvider(ILoggingProvider loggingProvider)
        {
            logger.RemoveLoggingProvider(loggingProvider);
        }

        // API

        public void Debug(string message)
        {
            // Each shortcut fixes one level. For example, Warning("x") ends up as
            // WriteLogMessage(logTag, "x", WARNING) on the wrapped logger.
            WriteLogMessage(message, LogLevel.DEBUG);
        }

        public void Information(string message)
        {
            WriteLogMessage(message, LogLevel.INFORMATION);
        }

        public void Warning(string message)
        {
            WriteLogMessage(message, LogLevel.WARNING);
        }

        public void Error(string message)
        {
            WriteLogMessage(message, LogLevel.ERROR);
        }

        public void Fatal(string message)
        {
            WriteLogMessage(message, LogLevel.FATAL);
        }
    }

    public static class LoggerExtensions
    {
        public static TaggedLogger WithTag(this IIoMLogger logger, string tag)
        {
            // Each call builds a fresh wrapper. If a TaggedLogger is wrapped again, the outer tag
            // wins, because the inner wrapper forwards the explicit tag unchanged.
            return new TaggedLogger(logger, tag);
        }
    }
}
