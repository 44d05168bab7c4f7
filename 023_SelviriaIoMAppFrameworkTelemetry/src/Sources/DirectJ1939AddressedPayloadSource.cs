/*
 * Forwards J1939 messages as telemetry payloads, in the same way as the CAN bus source. The
 * constructor subscribes to the source's Received event through IReceiver. Each message must match
 * one of the distinct message-ID filters of the repository's current descriptors and carry exactly
 * 8 data bytes. Only then is it raised again through Received with its identifier and data.
 * Dispose removes the subscription through the same interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvabex.API.J1939;
using Zenvabex.Can.Filters;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.CAN;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using Selviria.IoM.AppFramework.Core.Messaging;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Sources
{
    public sealed class DirectJ1939AddressedPayloadSource : SafeDisposable, ITelemetryPayloadSource
    {
        private readonly IJ1939                      underlyingSource;
        private readonly IDescriptorRepository descriptorRepository;

        /// <summary>
        /// The constructor casts the source to
        /// IReceiver&lt;MessageEventArgs&lt;J1939Message&gt;&gt; to subscribe. If the IJ1939
        /// instance does not implement that interface, the cast throws InvalidCastException and
        /// construction fails.
        /// </summary>
        public DirectJ1939AddressedPayloadSource(IJ1939 underlyingSource, IDescriptorRepository descriptorRepository)
        {
            this.underlyingSource = underlyingSource;
            this.descriptorRepository = descriptorRepository;
            ((IReceiver<MessageEventArgs<J1939Message>>) underlyingSource).Received += OnMessageReceived;
        }

        public event EventHandler<TelemetryPayloadEventArgs> Received;

        private void OnMessageReceived(object sender, MessageEventArgs<J1939Message> e)
        {
            var message = e.Message;
            // A J1939 message whose identifier matches but whose data is not exactly 8 bytes is
            // dropped.
            if (!MessageDescriptorFilters().ToArray().Any(filter => filter.Matches(message.Identifier)) ||
                message.Data.Length != 8)
            {
                // Only accept CAN messages with exactly 8 bytes that can be parsed to telemetry events. If the descriptors
                // have changed, this could subscribe us to another available message not in the original descriptor set.
                return;
            }

            Received?.Invoke(this, new TelemetryPayloadEventArgs(message.Identifier, message.Data));
        }

        private IEnumerable<IFilterConfiguration> MessageDescriptorFilters()
        {
            // Distinct, using the filter type's default equality, removes repeats when several
            // descriptors share one filter.
            return descriptorRepository.Descriptors.Select(d => d.ParseInstruction.MessageIdFilter).Distinct();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            ((IReceiver<MessageEventArgs<J1939Message>>) underlyingSource).Received -= OnMessageReceived;
        }
    }
}
