using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using SpreaderToolbox.Logging.Remoting.Rest;
using SpreaderToolbox.Services;
using SpreaderToolbox.Synchronization;
using Xamarin.Essentials;
using SpreaderToolbox.Configurations;

namespace SpreaderToolbox.Logging.Remoting {
  public static class RemoteLoggingBuilderExtensions {
    /// <summary>
    /// defines the version the app is published
    /// </summary>
    public static string AppVersion { get; } = $"{AppInfo.PackageName}/{AppInfo.VersionString} {DeviceInfo.Platform}/{DeviceInfo.VersionString}";

    /// <summary>
    /// Enables logging to the remote log sink. Logs of the levels <see cref="LogLevel.Information"/> to <see cref="LogLevel.Critical"/>
    /// will be logged. Logs of level <see cref="LogLevel.Trace"/> and <see cref="LogLevel.Debug"/> can be filtered by category
    /// </summary>
    /// <param name="builder"><seealso cref="ILoggingBuilder"/> to enhance by the remote logging capabilities</param>
    /// <param name="registry"><see cref="IContainerRegistry"/> to enable login requests on the endpoint</param>
    /// <param name="container"><see cref="IContainerExtension"/> to enable login requests on the endpoint</param>
    /// <returns><see cref="ILoggingBuilder"/> to do further configuration</returns>
    public static ILoggingBuilder AddRemoteLogging(this ILoggingBuilder builder, IContainerRegistry registry, IContainerProvider container) {
      // Registers the sink before resolving it below, so resolving later finds this registration.
      registry.RegisterSingleton<ILogSink, LoggingRestService>();
      // The session id is read once, so every log entry from this provider carries the same id.
      var sessionIdProvider = container.Resolve<ISessionIdProvider>();

      // Opens Debug level for these category prefixes only, on this provider alone.
      builder
        .AddFilter<BufferedLoggerProvider>("Bluetooth", LogLevel.Debug)
        .AddFilter<BufferedLoggerProvider>("BLE", LogLevel.Debug)
        .AddFilter<BufferedLoggerProvider>("Supervision", LogLevel.Debug);
      var logSink = container.Resolve<ILogSink>();
      // One shared instance is built now and handed to the factory, so the container never creates
      // a second one.
      var provider = new BufferedLoggerProvider(logSink, sessionIdProvider.SessionId, AppVersion);
      // TryAddEnumerable skips the provider if one of the same implementation type is already
      // registered.
      builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton<ILoggerProvider, BufferedLoggerProvider>(_ => {
        return provider;
      }));
      return builder;
    }
  }
}
