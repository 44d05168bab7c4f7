/*
 * Request to update a diary's information that also names the requesting client, serialized as
 * "diaryId", "information" and "client". New instances hold empty strings rather than null.
 */
using System.Runtime.Serialization;

namespace SpreaderToolbox.MQTT.Diary
{
    [DataContract]
    public sealed class DiaryUpdateRequestPayload
    {
        [DataMember(Name = "diaryId")]
        public string DiaryId { get; set; } = string.Empty;

        [DataMember(Name = "information")]
        public string Information { get; set; } = string.Empty;

        [DataMember(Name = "client")]
        public string Client { get; set; } = string.Empty;

        public DiaryUpdateRequestPayload()
        {
        }

        /// <summary>
        /// Stores the arguments as given, so null arguments replace the empty-string defaults.
        /// </summary>
        public DiaryUpdateRequestPayload(string diaryId, string information, string client)
        {
            DiaryId = diaryId;
            Information = information;
            Client = client;
        }

        public override string ToString()
        {
            return $"Update request for diary {DiaryId} with information {Information} from client {Client}";
        }
    }
}
