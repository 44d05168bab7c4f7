/*
 * Stands in for the machine profile observation service with no-ops: observing, stopping and
 * disposing only write a debug log line and finish at once. The diary update callback can be set
 * but is never invoked here.
 */
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.MQTT.Diary;
using SpreaderToolbox.MQTT;
using System;
using System.Threading.Tasks;

namespace SpreaderToolbox.Services
{
    /// <inheritdoc cref="IMachineProfileObservationService" />
    public sealed class EmptyMachineProfileObservationService : SafeAsyncDisposable, IMachineProfileObservationService
    {
        private readonly ILogger logger;

        public EmptyMachineProfileObservationService(ILoggerFactory loggerFactory)
        {
            // The logger category is the interface name, not this class.
            logger = loggerFactory.CreateLogger(nameof(IMachineProfileObservationService));
        }

        /// <summary>
        /// Disposal also only logs, since there are no subscriptions to release.
        /// </summary>
        protected override ValueTask DisposeAsync(bool disposing)
        {
            return new ValueTask(LogNotSupported());
        }

        /// <inheritdoc />
        public Action<Message<DiaryStateTopic, DiaryStatePayload>> DiaryUpdateMessageReceived { get; set; }

        /// <inheritdoc />
        public Task Observe(MachineProfile profile)
        {
            return LogNotSupported();
        }

        /// <inheritdoc />
        public Task StopObserving(MachineProfile profile)
        {
            return LogNotSupported();
        }

        private Task LogNotSupported()
        {
            // Shared by all three operations, each of which returns an already completed task.
            logger.LogDebug("Service does nothing because argusXT is not activated");
            return Task.CompletedTask;
        }
    }
}
