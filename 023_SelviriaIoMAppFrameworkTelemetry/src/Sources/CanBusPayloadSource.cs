/*
 * Forwards CAN frames from a CAN client as telemetry payloads. The constructor subscribes to the
 * client's CanMsgReceived event. Each frame is checked against the message-ID filters of the
 * repository's current descriptors. Frames that match a filter and carry exactly 8 data bytes are
 * raised again through Received with their identifier and data. Dispose removes the subscription,
 * so the client stops calling into this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvabex.API.Can;
using Zenvabex.Can.Filters;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Sources
{
    public sealed class CanBusPayloadSource : SafeDisposable, ITelemetryPayloadSource
    {
        private readonly ICanClient                  underlyingSource;
        private readonly IDescriptorRepository descriptorRepository;

        public CanBusPayloadSource(ICanClient underlyingSource, IDescriptorRepository descriptorRepository)
        {
            this.underlyingSource = underlyingSource;
            this.descriptorRepository = descriptorRepository;
            // Frames can arrive before anything handles Received, and the null-conditional invoke
            // drops them.
            underlyingSource.CanMsgReceived += OnMessageReceived;
        }

        public event EventHandler<TelemetryPayloadEventArgs> Received;

        private void OnMessageReceived(object sender, CanMsgRecvEventArgs e)
        {
            var message = e.CanMsg;
            // Filters are rebuilt from the repository on every frame, so later descriptor changes
            // apply to the next frame. With no descriptors, Any is false and every frame is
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
            return descriptorRepository.Descriptors.Select(d => d.ParseInstruction.MessageIdFilter).Distinct();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            underlyingSource.CanMsgReceived -= OnMessageReceived;
        }
    }
}
