/*
 * Forwards J1939 CAN messages as telemetry payloads, keeping only those a known descriptor asks
 * for. It subscribes on construction and unsubscribes on disposal, and raises Received with each
 * kept message's identifier and data.
 */
using System;
using System.Linq;
using RalroRex;
using Selviria.IoM.AppFramework.BLE.CAN;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using Selviria.IoM.AppFramework.Core.Messaging;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Sources
{
    public class CanBusTelemetryPayloadSource : SafeDisposable, ITelemetryPayloadSource
    {
        private readonly IJ1939 underlyingSource;
        private readonly IDescriptorRepository descriptorRepository;

        public event EventHandler<TelemetryPayloadEventArgs> Received;
        
        public CanBusTelemetryPayloadSource(IJ1939 underlyingSource, IDescriptorRepository descriptorRepository)
        {
            this.underlyingSource = underlyingSource;
            this.descriptorRepository = descriptorRepository;

            ((IReceiver<MessageEventArgs<J1939Message>>)underlyingSource).Received += OnMessageReceived;
        }

        private void OnMessageReceived(object sender, MessageEventArgs<J1939Message> e)
        {
            // Filters are rebuilt from the repository on every message, and a message passes only
            // if some filter matches its identifier and it carries exactly 8 data bytes.
            if (!descriptorRepository.Descriptors
                .Select(d => d.ParseInstruction.MessageIdFilter)
                .Distinct().ToArray()
                .Any(filter => filter.Matches(e.Message.Identifier)) 
                || e.Message.Data.Length != 8)
                return;
            
            this.Received?.Invoke(this, new TelemetryPayloadEventArgs(e.Message.Identifier, e.Message.Data));
        }

        protected override void Dispose(bool disposing)
        {
            ((IReceiver<MessageEventArgs<J1939Message>>)underlyingSource).Received -= OnMessageReceived;
        }
    }
}
