using System;
using System.Collections.Generic;
using System.Linq;
using Zenvabex.Can.Filters;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Sources;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Values
{
    /// <summary>
    ///     Extracts signals from direct vehicle messages received from a telemetry payload source.
    /// </summary>
    /// <remarks>
    ///     This component is suitable for performing complex configurable signal inference from live vehicle data.
    /// </remarks>
    public sealed class TelemetrySignalSource : SafeDisposable, ISignalSource
    {
        private readonly ITelemetryPayloadSource telemetryPayloadSource;

        private readonly IDescriptorRepository repository;

        /// <summary>
        ///     Initializes a new instance of the <see cref="TelemetrySignalSource"/> using the given
        ///     <see cref="ITelemetryPayloadSource"/> as the source of vehicle messages.
        /// </summary>
        public TelemetrySignalSource(
            ITelemetryPayloadSource telemetryPayloadSource,
            IDescriptorRepository repository)
        {
            this.telemetryPayloadSource           =  telemetryPayloadSource;
            this.telemetryPayloadSource.Received  += OnCanMessageReceived;
            this.repository                       =  repository;
        }

        /// <inheritdoc/>
        public event EventHandler<SignalEventArgs> Received;

        /// <summary>
        /// Every descriptor matching both the id and the multiplexer of the frame raises its own
        /// Received event, in repository order; none raises nothing.
        /// </summary>
        private void OnCanMessageReceived(object sender, TelemetryPayloadEventArgs e)
        {
            byte[]        messageData = e.MessageData;
            // The multiplexer is read from the payload so descriptors that share an id can be told
            // apart.
            Multiplexer multiplexer = Multiplexer.FromPayload(messageData);
            var descriptors = FindDescriptors(e.MessageId, multiplexer);
            foreach (var descriptor in descriptors)
            {
                var signalValue = descriptor.ParseInstruction.Parse(messageData);
                var args        = new SignalEventArgs(descriptor, signalValue);
                Received?.Invoke(this, args);
            }
        }

        private IEnumerable<IDescriptor> FindDescriptors(uint messageId, Multiplexer multiplexer)
        {
            // Re-queried per message, so repository changes take effect on the next frame.
            return repository.Descriptors.Where(descriptor => descriptor.ParseInstruction.MessageIdFilter.Matches(messageId) && descriptor.ParseInstruction.Multiplexer == multiplexer);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Unhooks from the payload source so it no longer keeps this instance alive or
            // delivers to it.
            telemetryPayloadSource.Received -= OnCanMessageReceived;
        }
    }
}
