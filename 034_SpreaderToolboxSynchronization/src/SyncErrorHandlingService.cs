/*
 * Subscribes to synchronization error messages on the hub as soon as it is constructed. Each
 * message is logged with its exception and identifier and then forwarded to OnErrorOccuredAction
 * if one is set, so messages that arrive before the action is assigned are only logged.
 */
using System;
using Selviria.IoM.Messaging;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.Synchronization.Messages;

namespace SpreaderToolbox.Synchronization {
    public sealed class SyncErrorHandlingService : ISyncErrorHandlingService {
        private readonly ILogger logger;

        public Action<SynchronizationErrorMessage>? OnErrorOccuredAction { get; set; }

        public SyncErrorHandlingService(IHub messageHub, ILoggerFactory logger) {
            messageHub.Subscribe<SynchronizationErrorMessage>(HandleSyncError);
            this.logger = logger.CreateLogger("Sync");
        }

        private void HandleSyncError(SynchronizationErrorMessage message) {
            logger.LogError(message.Exception, "A synchronization error occurred for {sync}", message.Identifier);
            OnErrorOccuredAction?.Invoke(message);
        }
    }
}
