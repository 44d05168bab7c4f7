/*
 * Topic carrying update requests for one diary. Topic's reflection fills or reads both braced
 * levels, so ("s1", "d7") formats as "spreader/s1/diary/d7/updaterequest".
 */
namespace SpreaderToolbox.MQTT.Diary
{
    public sealed class DiaryUpdateRequestTopic : ITopic
    {
        public string Pattern
            => "spreader/{SpreaderIdentifier}/diary/{DiaryIdentifier}/updaterequest";

        public DiaryUpdateRequestTopic()
        {
        }

        public DiaryUpdateRequestTopic(string spreaderIdentifier, string diaryIdentifier)
        {
            SpreaderIdentifier = spreaderIdentifier;
            DiaryIdentifier = diaryIdentifier;
        }

        /// <summary>
        /// Needs both a public getter and a public setter, because Topic reflects on this property
        /// for parsing and formatting alike.
        /// </summary>
        public string SpreaderIdentifier { get; set; }

        public string DiaryIdentifier { get; set; }

        public override string ToString() => Topic.Format(this);
    }
}
