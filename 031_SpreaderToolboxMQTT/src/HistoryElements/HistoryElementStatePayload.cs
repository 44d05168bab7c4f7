/*
 * Announces the history elements newly added to one diary, serialized as "diaryId" and
 * "newHistoryElements". The list defaults to an empty array.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SpreaderToolbox.MQTT.HistoryElements
{
    [DataContract]
    public class HistoryElementStatePayload
    {
        [DataMember(Name = "diaryId")]
        public string DiaryId { get; set; } = string.Empty;

        [DataMember(Name = "newHistoryElements")]
        public IEnumerable<HistoryElementReference> NewHistoryElements { get; set; } = new HistoryElementReference[0];

        public HistoryElementStatePayload()
        {
        }

        public HistoryElementStatePayload(string diaryId, IEnumerable<HistoryElementReference> newHistoryElements)
        {
            DiaryId = diaryId;
            NewHistoryElements = newHistoryElements;
        }

        public override string ToString()
        {
            // Each element prints as id;revision, so two references give "New ids are h1;3, h2;1".
            // The sequence is enumerated again on every call.
            return $"New HistoryElements for diary {DiaryId}; New ids are {string.Join(", ", NewHistoryElements)}";
        }
    }
}
