/*
 * State report for a diary, holding an activated flag and free-text information, serialized as
 * "activated", "diaryId" and "information". ToString turns the flag into an activated or
 * not-activated sentence.
 */
using System.Runtime.Serialization;

namespace SpreaderToolbox.MQTT.Diary
{
    [DataContract]
    public sealed class DiaryStatePayload
    {
        [DataMember(Name = "activated")]
        public bool Activated { get; set; }

        [DataMember(Name = "diaryId")]
        public string DiaryId { get; set; } = string.Empty;

        [DataMember(Name = "information")]
        public string Information { get; set; } = string.Empty;

        /// <summary>
        /// Leaves Activated false, while both other constructors default their activated argument
        /// to true.
        /// </summary>
        public DiaryStatePayload()
        {
        }

        /// <summary>
        /// Leaves Information at its empty-string default.
        /// </summary>
        public DiaryStatePayload(string diaryId, bool activated = true)
        {
            DiaryId = diaryId;
            Activated = activated;
        }

        public DiaryStatePayload(string diaryId, bool activated = true, string information = "")
        {
            DiaryId = diaryId;
            Activated = activated;
            Information = information;
        }

        public override string ToString()
        {
            if (Activated)
            {
                return $"Diary {DiaryId} activated with information {Information}";
            }

            return $"Diary {DiaryId} not activated with information {Information}";
        }
    }
}
