using System.Collections.Concurrent;

using Zenvabex.API.Logging;

using Selviria.IoM.AppFramework.Core.Logging;

using Microsoft.Extensions.Logging;

using ILogger = Zenvabex.API.Logging.ILogger;

namespace Selviria.IoM.AppFramework.CAN.Adapters;

/// <summary>
/// Adapts the stack's logger interface onto Microsoft.Extensions.Logging, mapping Fatal to Critical
/// and each tag to a logger category.
/// </summary>
internal sealed class ZenvabexLoggingAdapter : ILogger, IDisposable
{
	private readonly Microsoft.Extensions.Logging.ILogger logger;
	private readonly ILoggerFactory loggerFactory;
	/// <summary>
	/// One logger per distinct tag, created on first use and reused afterwards; the concurrent
	/// dictionary lets the network stack log from several threads at once.
	/// </summary>
	internal readonly ConcurrentDictionary<string, Microsoft.Extensions.Logging.ILogger> taggedLoggers = new();

	public ZenvabexLoggingAdapter(ILoggerFactory loggerFactory)
	{
		//don't make a tagged logger for our self, it would have our name as the tag
		logger = loggerFactory.CreateLogger<ZenvabexLoggingAdapter>(this);
		// Kept so tagged loggers can be created later, one per tag category.
		this.loggerFactory = loggerFactory;
	}

	/// <summary>
	/// Sets the log file path
	/// </summary>
	public string LogFileDirectoryPath { get; set; }

	/// <summary>
	/// Sets the log file name
	/// </summary>
	public string LogFileName { get; set; }

	#region helpers
	/// <summary>
	/// GetOrAdd may run the factory more than once under contention, but only one logger per tag is
	/// ever stored and returned.
	/// </summary>
	private Microsoft.Extensions.Logging.ILogger TaggedLogger(string tag)
	{
		//create new logger for tag if it does not exist yet
		return taggedLoggers.GetOrAdd(tag, s => loggerFactory.CreateLogger(s));
	}
	#endregion

	/// <inheritdoc/>
	public string GetTargetFilename(LoggerType loggerType)
	{
		// No file is written here; all output goes through the Microsoft.Extensions.Logging
		// factory, so there is never a target file name to report.
		return string.Empty;
	}

	/// <inheritdoc/>
	public void Debug(string tag, string msg, LoggerType loggerType = LoggerType.System)
	{
		// The loggerType argument is ignored in every overload; only the tag selects the category.
		TaggedLogger(tag).LogDebug(msg);
	}

	/// <inheritdoc/>
	public void Debug(string tag, string msg, Exception ex, LoggerType loggerType = LoggerType.System)
	{
		TaggedLogger(tag).LogDebug(ex, msg);
	}

	/// <inheritdoc/>
	public void Debug(string msg, LoggerType loggerType = LoggerType.System)
	{
		// Untagged messages go to the adapter's own category rather than a tag category.
		logger.LogDebug(msg);
	}

	/// <inheritdoc/>
	public void Debug(string msg, Exception ex, LoggerType loggerType = LoggerType.System)
	{
		logger.LogDebug(ex, msg);
	}

	/// <inheritdoc/>
	public void Info(string tag, string msg, LoggerType loggerType = LoggerType.System)
	{
		TaggedLogger(tag).LogInformation(msg);
	}

	/// <inheritdoc/>
	public void Info(string tag, string msg, Exception ex, LoggerType loggerType = LoggerType.System)
	{
		TaggedLogger(tag).LogInformation(ex, msg);
	}

	/// <inheritdoc/>
	public void Info(string msg, LoggerType loggerType = LoggerType.System)
	{
		logger.LogInformation(msg);
	}

	/// <inheritdoc/>
	public void Info(string msg, Exception ex, LoggerType loggerType = LoggerType.System)
	{
		logger.LogInformation(ex, msg);
	}

	/// <inheritdoc/>
	public void Warn(string tag, string msg, LoggerType loggerType = LoggerType.System)
	{
		TaggedLogger(tag).LogWarning(msg);
	}

	/// <inheritdoc/>
	public void Warn(string tag, string msg, Exception ex, LoggerType loggerType = LoggerType.System)
	{
		TaggedLogger(tag).LogWarning(ex, msg);
	}

	/// <inheritdoc/>
	public void Warn(string msg, LoggerType loggerType = LoggerType.System)
	{
		logger.LogWarning(msg);
	}

	/// <inheritdoc/>
	public void Warn(string msg, Exception ex, LoggerType loggerType = LoggerType.System)
	{
		logger.LogWarning(ex, msg);
	}

	/// <inheritdoc/>
	public void Error(string tag, string msg, LoggerType loggerType = LoggerType.System)
	{
		TaggedLogger(tag).LogError(msg);
	}

	/// <inheritdoc/>
	public void Error(string tag, string msg, Exception ex, LoggerType loggerType = LoggerType.System)
	{
		TaggedLogger(tag).LogError(ex, msg);
	}

	/// <inheritdoc/>
	public void Error(string msg, LoggerType loggerType = LoggerType.System)
	{
		logger.LogError(msg);
	}

	/// <inheritdoc/>
	public void Error(string msg, Exception ex, LoggerType loggerType = LoggerType.System)
	{
		logger.LogError(ex, msg);
	}

	/// <inheritdoc/>
	public void Fatal(string tag, string msg, LoggerType loggerType = LoggerType.System)
	{
		TaggedLogger(tag).LogCritical(msg);
	}

	/// <inheritdoc/>
	public void Fatal(string tag, string msg, Exception ex, LoggerType loggerType = LoggerType.System)
	{
		TaggedLogger(tag).LogCritical(ex, msg);
	}

	/// <inheritdoc/>
	public void Fatal(string msg, LoggerType loggerType = LoggerType.System)
	{
		logger.LogCritical(msg);
	}

	/// <inheritdoc/>
	public void Fatal(string msg, Exception ex, LoggerType loggerType = LoggerType.System)
	{
		logger.LogCritical(ex, msg);
	}

	/// <inheritdoc/>
	public void SetMinimumNormalLogLevel(Severity severity)
	{
	}

	/// <inheritdoc/>
	public bool Start(string logFilePath, Severity severity)
	{
		// Nothing needs starting, since the injected factory owns the log sinks; success is always
		// reported so the caller carries on.
		return true;
	}

	/// <inheritdoc/>
	public bool Start(Severity severity)
	{
		return true;
	}

	/// <inheritdoc/>
	public void Stop()
	{
	}

	/// <inheritdoc/>
	public void Dispose()
	{
		//here we just clear
		//users of the ZenvabexLoggingAdapter class must take care of disposing this as well if necessary
		taggedLoggers.Clear();
	}
}
