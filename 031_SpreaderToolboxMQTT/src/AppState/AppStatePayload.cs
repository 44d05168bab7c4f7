/*
 * The body of an alive-state message. It says which machine number and which app the state is
 * about, and when that app was last active. The DataMember names set the serialized keys.
 */
using System;
using System.Runtime.Serialization;

namespace SpreaderToolbox.MQTT.AppState
{
    [DataContract]
    public class AppStatePayload
    {
        [DataMember(Name = "machineNumber")]
        public string MachineNumber { get; set; } = string.Empty;

        [DataMember(Name = "lastTimeActive")]
        public DateTimeOffset LastTimeActive { get; set; }

        [DataMember(Name = "appIdentifier")]
        public string AppIdentifier { get; set; } = string.Empty;

        /// <summary>
        /// Leaves both strings empty rather than null and LastTimeActive at its default.
        /// </summary>
        public AppStatePayload()
        {
        }

        /// <summary>
        /// The arguments come in the order machine number, app identifier, time, which is not the
        /// order of the properties.
        /// </summary>
        public AppStatePayload(string machineNumber, string appIdentifier, DateTimeOffset lastTimeActive)
        {
            MachineNumber = machineNumber;
            LastTimeActive = lastTimeActive;
            AppIdentifier = appIdentifier;
        }

        /// <summary>
        /// AppIdentifier is not part of this text.
        /// </summary>
        public override string ToString()
        {
            return $"machine with number {MachineNumber} was last time active at {LastTimeActive}";
        }
    }
}
