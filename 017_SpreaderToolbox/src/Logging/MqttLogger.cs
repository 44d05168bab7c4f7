/*
 * Forwards MQTTnet's internal log messages to a Microsoft.Extensions.Logging logger, mapping each
 * MQTTnet level to a matching level.
 */
using System;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;
using MQTTnet.Diagnostics.Logger;

namespace SpreaderToolbox.Logging {
  public class MqttLogger : IMqttNetLogger {
    /// <summary>
    /// Always true, so MQTTnet hands over messages of every level and the switch below decides what
    /// is logged.
    /// </summary>
    public bool IsEnabled => true;

    private readonly ILogger logger;

    public MqttLogger(ILoggerFactory loggerFactory) {
      logger = loggerFactory.CreateLogger<MqttLogger>(this);
    }

    public void Publish(MqttNetLogLevel logLevel, string source, string message, object[] parameters, Exception exception) {
      switch (logLevel) {
        // Verbose maps to Debug. Error passes the exception with the message, and any unlisted
        // level is dropped.
        case MqttNetLogLevel.Verbose:
          logger.LogDebug(message, parameters);
          return;
        case MqttNetLogLevel.Info:
          logger.LogInformation(message, parameters);
          return;
        case MqttNetLogLevel.Warning:
          logger.LogWarning(message, parameters);
          return;
        case MqttNetLogLevel.Error:
          logger.LogError(exception, message);
          return;
        default:
          return;
      }
    }
  }
}
