using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace SpreaderToolbox.Services.System;

/// <summary>
/// The app's text log (DependencyServices' ILogger): lines and errors go to the app's log.
/// </summary>
public class Logger : DependencyServices.ServiceInterfaces.ILogger
{
	private readonly ILogger _logger;

	public Logger(ILoggerFactory loggerFactory)
	{
		_logger = loggerFactory.CreateLogger("SpreaderToolbox");
	}

	public void WriteLine(string text) => _logger.LogInformation("{Text}", text);

	/// <summary>
	/// Format arguments are applied only when some are given, so a text containing braces but no
	/// arguments is logged unchanged. The time uses the round-trip "O" format.
	/// </summary>
	public void WriteLineTime(string text, params object[] args) =>
		_logger.LogInformation("{Time:O} {Text}", DateTime.Now, args.Length == 0 ? text : string.Format(text, args));

	/// <summary>
	/// With no infos the message is empty; otherwise pairs are joined as "a=1, b=2".
	/// </summary>
	public void LogError(Exception e, Dictionary<string, string> infos = null) =>
		_logger.LogError(e, "{Infos}", string.Join(", ", (infos ?? new Dictionary<string, string>()).Select(info => $"{info.Key}={info.Value}")));
}
