/*
 * Topic for commands sent to one diary of one spreader. Both braced levels bind to the identifier
 * properties, so new DiaryCommandTopic("s1", "d7").ToString() gives
 * "spreader/s1/diary/d7/command".
 */
namespace SpreaderToolbox.MQTT.Diary
{
    public sealed class DiaryCommandTopic : ITopic
    {
        public string Pattern
            => "spreader/{SpreaderIdentifier}/diary/{DiaryIdentifier}/command";

        public DiaryCommandTopic()
        {
        }

        public DiaryCommandTopic(string spreaderIdentifier, string diaryIdentifier)
        {
            SpreaderIdentifier = spreaderIdentifier;
            DiaryIdentifier = diaryIdentifier;
        }

        /// <summary>
        /// Must stay public get/set, because Topic reflects on the name in Pattern and throws
        /// otherwise.
        /// </summary>
        public string SpreaderIdentifier { get; set; }

        public string DiaryIdentifier { get; set; }

        public override string ToString() => Topic.Format(this);
    }
}
