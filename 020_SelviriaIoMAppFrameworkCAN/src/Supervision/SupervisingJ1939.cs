/*
 * Provides `IJ1939` by wrapping a `J1939` it builds itself. All events, `Subscribe`, `Unsubscribe`
 * and `Write` forward to that inner instance. It also handles each received message, measures the
 * delay from the message timestamp to now, and compares it with two configured thresholds. Past
 * the information threshold it logs at Information. Past the warning threshold it logs a Warning
 * and reports a `SlowMessageException` to the error provider. The two checks are independent, so a
 * message can trigger both.
 */
using Zenvabex.API.Can;
using Zenvabex.API.J1939;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.ErrorHandling;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.AppFramework.Core.Messaging;
using Selviria.IoM.AppFramework.Core.Supervision;
using Selviria.IoM.AppFramework.CAN.Configuration;
using Selviria.IoM.AppFramework.CAN.Exceptions;
using Microsoft.Extensions.Logging;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.CAN.Supervision
{
  internal sealed class SupervisingJ1939 : SafeDisposable, IJ1939
  {
    private readonly ILogger<SupervisingJ1939> logger;
    private readonly ISupervisorConfigurationSection configuration;
    private readonly IErrorProviderService errorProvider;

    private readonly J1939 implementation;

    public SupervisingJ1939(ILoggerFactory loggerFactory, IErrorProviderService errorProvider, IJ1939NetworkManager networkManager, IJ1939Client j1939Client, IConfigurationCollection configurationCollection, IJ1939ClientConfiguration clientConfiguration)
    {
      this.logger = loggerFactory.CreateLogger<SupervisingJ1939>(this);
      this.errorProvider = errorProvider;
      this.configuration = configurationCollection.GetSection<ISupervisorConfigurationSection>();
      this.implementation = new J1939(clientConfiguration, networkManager, j1939Client, configurationCollection);

      // Attached in the constructor, before any outside handler, so supervision runs first, since
      // the forwarded `Received` accessors add outside handlers to the same inner event
      // afterwards.
      this.implementation.Received += this.OnMessageReceived;
    }

    public event EventHandler<NameAddressEventArgs>? AddressChanged
    {
      add { this.implementation.AddressChanged += value; }
      remove { this.implementation.AddressChanged -= value; }
    }

    public event EventHandler<AddressClaimDoneEventArgs>? AddressClaimDone
    {
      add { this.implementation.AddressClaimDone += value; }
      remove { this.implementation.AddressClaimDone -= value; }
    }

    public event EventHandler<AddressEventArgs>? GetRequestForAddressClaim
    {
      add { this.implementation.GetRequestForAddressClaim += value; }
      remove { this.implementation.GetRequestForAddressClaim -= value; }
    }

    /// <summary>
    /// Subscribers attach directly to the inner instance's event, so removing a handler here
    /// removes it there.
    /// </summary>
    public event EventHandler<MessageEventArgs<J1939Message>> Received
    {
      add { this.implementation.Received += value; }
      remove { this.implementation.Received -= value; }
    }

    J1939ClientInfo IJ1939.ClientInfo => ((IJ1939)implementation).ClientInfo;

    public Task Subscribe() => this.implementation.Subscribe();

    public void Unsubscribe() => this.implementation.Unsubscribe();

    public Task<bool> Write(J1939Message message, CancellationToken cancellationToken = default) => this.implementation.Write(message, cancellationToken);

    #region Dispose

    protected override void Dispose(bool disposing)
    {
      // Inner disposal unsubscribes from the network and detaches the library handlers, so no
      // further messages reach the supervision handler.
      this.implementation.Dispose();
    }

    #endregion Dispose

    #region Message logging

    private static string FormatMessage(J1939Message message, TimeSpan delay) => $"Slow message {message} has a delay of {delay}";

    private void LogSlowMessage(J1939Message message, TimeSpan delay, LogLevel logLevel) => this.logger.Log(logLevel, FormatMessage(message, delay));

    #endregion Message logging

    #region Message dispatching

    private void OnMessageReceived(object? sender, MessageEventArgs<J1939Message> args)
    {
      this.OnMessageReceived(args.Message);
    }

    private void OnMessageReceived(J1939Message message)
    {
      // Subtracts raw ticks, so the result is meaningful only when `Timestamp` is on the UTC
      // clock. For example, a timestamp 150 ms old gives 1,500,000 ticks, which is 150 ms.
      var delayTicks = DateTimeOffset.UtcNow.Ticks - message.Timestamp.Ticks;

      var delay = new TimeSpan(delayTicks);

      // Comparisons are strict, so a delay exactly equal to a threshold triggers nothing. With
      // thresholds of 100 ms and 200 ms, a 150 ms delay logs only at Information, while 250 ms
      // both logs at Information and raises the warning.
      if (delay > this.configuration.SlowMessageInformationDelay)
      {
        this.TriggerSlowMessageInformation(message, delay);
      }

      if (delay > this.configuration.SlowMessageWarningDelay)
      {
        this.TriggerSlowMessageWarning(message, delay);
      }
    }

    private void TriggerSlowMessageInformation(J1939Message message, TimeSpan delay)
    {
      this.LogSlowMessage(message, delay, LogLevel.Information);
    }

    private void TriggerSlowMessageWarning(J1939Message message, TimeSpan delay)
    {
      this.LogSlowMessage(message, delay, LogLevel.Warning);

      // Uses the same text as the warning log line, so the reported exception and the log entry
      // match.
      this.errorProvider.ProvideException(new SlowMessageException(FormatMessage(message, delay), message));
    }

    #endregion Message dispatching
  }
}
