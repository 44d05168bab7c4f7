/*
 * Identifies one history element by id and revision, serialized as "id" and "revision".
 */
using System.Runtime.Serialization;

namespace SpreaderToolbox.MQTT.HistoryElements
{
    [DataContract]
    public sealed class HistoryElementReference
    {
        [DataMember(Name = "revision")]
        public int Revision { get; set; }

        [DataMember(Name = "id")]
        public string Id { get; set; } = string.Empty;

        public HistoryElementReference()
        {
        }

        public HistoryElementReference(string id, int revision)
        {
            Id = id;
            Revision = revision;
        }

        public override string ToString()
        {
            // Id "h1" at revision 3 prints as "h1;3", which is the form HistoryElementStatePayload
            // shows in its id list.
            return $"{Id};{Revision}";
        }
    }
}
