/*
 * The body of a request asking an app on a machine number to publish its alive state. The machine
 * number and app identifier name the app that should answer. The timestamp lets that app skip
 * requests that have grown too old.
 */
using System;
using System.Runtime.Serialization;

namespace SpreaderToolbox.MQTT.AppState
{
    public class AppStateRequestPayload
    {
        [DataMember(Name = "machineNumber")]
        public string MachineNumber { get; set; } = string.Empty;

        /// <summary>
        /// The receiving service ignores the request when UtcNow minus this value exceeds its alive
        /// interval.
        /// </summary>
        [DataMember(Name = "requestedAt")]
        public DateTimeOffset RequestedAt { get; set; }

        [DataMember(Name = "appIdentifier")]
        public string AppIdentifier { get; set; } = string.Empty;

        public AppStateRequestPayload()
        {
        }

        /// <summary>
        /// The arguments come in the order machine number, app identifier, time, as in
        /// AppStatePayload.
        /// </summary>
        public AppStateRequestPayload(string machineNumber, string appIdentifier, DateTimeOffset requestedAt)
        {
            MachineNumber = machineNumber;
            RequestedAt = requestedAt;
            AppIdentifier = appIdentifier;
        }

        public override string ToString() =>
            $"machine with number {MachineNumber} and identifier {AppIdentifier} should send its status: RequestedAt={RequestedAt}";
    }
}
