/*
 * Carries one ArgusXT value id, serialized under the JSON key "id". ToString returns the bare id,
 * so a joined list of references reads as comma-separated ids.
 */
using System.Runtime.Serialization;

namespace SpreaderToolbox.MQTT.ArgusXT
{
    [DataContract]
    public class ArgusXtValueReference
    {
        [DataMember(Name = "id")]
        public string Id { get; set; } = string.Empty;

        public ArgusXtValueReference()
        {
        }

        public ArgusXtValueReference(string id)
        {
            Id = id;
        }

        public override string ToString()
        {
            return Id;
        }
    }
}
