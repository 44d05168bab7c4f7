/*
 * Command body naming a diary and a command string, serialized under the keys "diaryId" and
 * "command". Both start as empty strings rather than null.
 */
using System.Runtime.Serialization;

namespace SpreaderToolbox.MQTT.Diary
{
    [DataContract]
    public sealed class DiaryCommandPayload
    {
        [DataMember(Name = "diaryId")]
        public string DiaryId { get; set; } = string.Empty;

        [DataMember(Name = "command")]
        public string Command { get; set; } = string.Empty;

        public DiaryCommandPayload()
        {
        }

        public DiaryCommandPayload(string diaryId, string command)
        {
            DiaryId = diaryId;
            Command = command;
        }
    }
}
