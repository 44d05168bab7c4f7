using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.Timers;
using Selviria.IoM.ProductDatabase.Configuration;
using Selviria.IoM.ProductDatabase.Participants;
using Selviria.IoM.ProductDatabase.Protocol.Messages;

namespace Selviria.IoM.ProductDatabase.Protocol
{
    /// <summary>
    /// Sends this participant's status every StatusMessageInterval while started: the server status
    /// for <see cref="IServerInfo"/>, the client status for <see cref="IClientInfo"/>. Nothing is sent
    /// while the provider has no info.
    /// </summary>
    internal sealed class StatusSenderService<T> : SafeDisposable, IStatusSenderService
        where T : class, IParticipantInfo
    {
        private readonly IInfoProvider<T> infoProvider;
        private readonly IConnection connection;
        private readonly ITimerFactory timerFactory;
        private readonly IProductDatabaseConfigurationSection configuration;
        private readonly ILogger logger;
        private readonly object lck = new object();
        private IInterval? interval;

        public StatusSenderService(IInfoProvider<T> infoProvider, IConnection connection, IConfigurationCollection configurationCollection, ITimerFactory timerFactory, ILoggerFactory logger)
        {
            this.infoProvider = infoProvider;
            this.connection = connection;
            this.timerFactory = timerFactory;
            this.configuration = configurationCollection.GetSection<IProductDatabaseConfigurationSection>();
            // All status logging goes under the "ProductDatabase" category.
            this.logger = logger.CreateLogger("ProductDatabase");
        }

        /// <summary>
        /// Starts sending, the first status at once; the returned task completes when sending has
        /// started. Starting again restarts the interval.
        /// </summary>
        public Task Start(CancellationToken cancellationToken = default)
        {
            EnsureUndisposed();

            lock (lck)
            {
                // The interval is created once and reused. Stop keeps it, so a later Start
                // restarts the same interval.
                interval ??= timerFactory.NewInterval(configuration.StatusMessageInterval, SendStatus);
                // Starting under the lock keeps Dispose from clearing the interval between its
                // creation and its start.
                interval.Start(cancellationToken);
            }

            // Nothing is awaited, so the task is already complete when Start returns.
            return Task.CompletedTask;
        }

        public void Stop()
        {
            lock (lck)
            {
                // Stop before any Start, or after disposal, finds no interval and does nothing.
                interval?.Stop();
            }
        }

        private async Task SendStatus(CancellationToken cancellationToken)
        {
            try
            {
                // Info that is neither server nor client info, including null, sends nothing.
                switch (infoProvider.ProvideInfo())
                {
                    case IServerInfo server:
                        await connection.Send(new MessageStatusServer(server), cancellationToken).ConfigureAwait(false);
                        break;
                    case IClientInfo client:
                        await connection.Send(new MessageStatusClient(client), cancellationToken).ConfigureAwait(false);
                        break;
                }
            }
            catch (Exception exception) when (exception is not OperationCanceledException)
            {
                // A lost status message is replaced by the next one.
                logger.LogDebug("Sending the status failed: {message}", exception.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (lck)
                {
                    // The interval is cleared under the same lock as Start and Stop, so neither
                    // sees a half-disposed interval.
                    interval?.Dispose();
                    interval = null;
                }
            }
        }
    }
}
