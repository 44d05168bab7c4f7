/*
 * Decorates a J1939 instance it builds itself with slow-message supervision. Every event, property
 * and method of IJ1939 is passed straight to the inner instance, so handlers subscribed here are
 * attached to it directly. The constructor's own Received handler compares each message's
 * timestamp with the current UTC time against two configured thresholds. It logs an information
 * entry, a warning, or both. On the warning threshold it also reports a SlowMessageException to
 * the error provider.
 */
using RalroRex;

using Selviria.IoM.AppFramework.BLE.Configuration;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.CAN;
using Selviria.IoM.AppFramework.BLE.ErrorHandling;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.ErrorHandling;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.AppFramework.Core.Messaging;
using Selviria.IoM.AppFramework.Core.Supervision;

using DalroDex;

using Microsoft.Extensions.Logging;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace Selviria.IoM.AppFramework.BLE.Supervision
{
    internal sealed class SupervisingJ1939 : SafeDisposable, IJ1939
    {
        private readonly ISupervisorConfigurationSection configuration;
        private readonly IErrorProviderService errorProvider;
        private readonly J1939 implementation;
        private readonly ILogger<SupervisingJ1939> logger;

        public SupervisingJ1939(ILoggerFactory loggerFactory, IErrorProviderService errorProvider, IRawCan rawCan, IConfigurationCollection configurationCollection, IConnectionReferenceRepository connections, IJ1939ClientConfiguration clientConfiguration)
        {
            logger = loggerFactory.CreateLogger<SupervisingJ1939>(this);
            this.errorProvider = errorProvider;

            configuration = configurationCollection.GetSection<ISupervisorConfigurationSection>();
            implementation = new J1939(rawCan, configurationCollection, connections, clientConfiguration);
            // Attached in the constructor, before any caller can subscribe through the forwarded
            // Received event, so every message the inner instance raises is measured.
            implementation.Received += OnMessageReceived;
        }

        public event EventHandler<NameAddressEventArgs>? AddressChanged
        {
            add => implementation.AddressChanged += value;
            remove => implementation.AddressChanged -= value;
        }

        public event EventHandler<AddressClaimDoneEventArgs>? AddressClaimDone
        {
            add => implementation.AddressClaimDone += value;
            remove => implementation.AddressClaimDone -= value;
        }

        public event EventHandler<AddressEventArgs>? GetRequestForAddressClaim
        {
            add => implementation.GetRequestForAddressClaim += value;
            remove => implementation.GetRequestForAddressClaim -= value;
        }

        public event EventHandler<MessageEventArgs<J1939Message>>? Received
        {
            add => implementation.Received += value;
            remove => implementation.Received -= value;
        }

        /// <summary>
        /// Reads and writes go through the inner instance viewed as IJ1939, so its interface
        /// implementation decides the values.
        /// </summary>
        byte IJ1939.Address { get => ((IJ1939)implementation).Address; set => ((IJ1939)implementation).Address = value; }

        public IReadOnlyDictionary<J1939Name, byte> BusClients => implementation.BusClients;

        public bool IsPgnFilterActivated { get => implementation.IsPgnFilterActivated; set => implementation.IsPgnFilterActivated = value; }

        J1939Name IJ1939.Name { get => ((IJ1939)implementation).Name; set => ((IJ1939)implementation).Name = value; }

        public void RegisterPgnFilter(ushort pgn)
        {
            implementation.RegisterPgnFilter(pgn);
        }

        public void RegisterPgnFilter(ushort pgn, byte muxPos, byte muxVal)
        {
            implementation.RegisterPgnFilter(pgn, muxPos, muxVal);
        }

        public void Subscribe()
        {
            implementation.Subscribe();
        }

        public void Unsubscribe()
        {
            implementation.Unsubscribe();
        }

        public Task<bool> Write(J1939Message message, CancellationToken cancellationToken = default)
        {
            return implementation.Write(message, cancellationToken);
        }

        /// <summary>
        /// The decorator created the inner J1939 itself and keeps it private, so disposing the
        /// decorator disposes it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            implementation.Dispose();
        }

        /// <summary>
        /// Shared by the log entries and the exception, so both carry identical text.
        /// </summary>
        private static string FormatMessage(J1939Message message, TimeSpan delay)
        {
            return $"Slow message {message} has a delay of {delay}";
        }

        private void LogSlowMessage(J1939Message message, TimeSpan delay, LogLevel logLevel)
        {
            logger.Log(logLevel, FormatMessage(message, delay));
        }

        private void OnMessageReceived(object? sender, MessageEventArgs<J1939Message> args)
        {
            OnMessageReceived(args.Message);
        }

        private void OnMessageReceived(J1939Message message)
        {
            long now = DateTimeOffset.UtcNow.Ticks;
            // The TimeSpan is built from the tick difference, so message.Timestamp is read as UTC
            // ticks in the same 100-nanosecond units as DateTimeOffset.UtcNow.Ticks.
            TimeSpan processingTime = new(now - message.Timestamp);
            // The two thresholds are checked independently. Example: with an information delay of
            // 100 ms and a warning delay of 500 ms, a 300 ms old message logs only information. A
            // 600 ms old one logs information, then a warning, and reports an exception.
            if (processingTime > configuration.SlowMessageInformationDelay)
            {
                TriggerSlowMessageInformation(message, processingTime);
            }
            if (processingTime > configuration.SlowMessageWarningDelay)
            {
                TriggerSlowMessageWarning(message, processingTime);
            }
        }

        private void TriggerSlowMessageInformation(J1939Message message, TimeSpan delay)
        {
            LogSlowMessage(message, delay, LogLevel.Information);
        }

        private void TriggerSlowMessageWarning(J1939Message message, TimeSpan delay)
        {
            // Only the warning level reaches the error provider. The exception carries the same
            // text as the log entry, plus the message itself.
            LogSlowMessage(message, delay, LogLevel.Warning);
            errorProvider.ProvideException(new SlowMessageException(FormatMessage(message, delay), message));
        }
    }
}
