/*
 * Reports the ArgusXT value references that are new for one diary, serialized under the keys
 * "diaryId" and "newArgusXtValues".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SpreaderToolbox.MQTT.ArgusXT
{
    [DataContract]
    public class ArgusXtValueStatePayload
    {
        [DataMember(Name = "diaryId")]
        public string DiaryId { get; set; } = string.Empty;

        [DataMember(Name = "newArgusXtValues")]
        public IEnumerable<ArgusXtValueReference> NewArgusXtValues { get; set; } = new ArgusXtValueReference[0];

        public ArgusXtValueStatePayload()
        {
        }

        public ArgusXtValueStatePayload(string diaryId, IEnumerable<ArgusXtValueReference> newArgusXtValues)
        {
            DiaryId = diaryId;
            NewArgusXtValues = newArgusXtValues;
        }

        public override string ToString()
        {
            // Joins each reference's id with ", ", so ids a and b give "New ids are a, b". An
            // empty list leaves nothing after "are ".
            return $"New ArgusXT values for diary {DiaryId}; New ids are {string.Join(", ", NewArgusXtValues)}";
        }
    }
}
