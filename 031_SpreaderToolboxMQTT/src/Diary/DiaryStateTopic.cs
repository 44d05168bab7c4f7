/*
 * Topic on which a diary's state is published, such as "spreader/s1/diary/d7/state".
 * Topic.TryParse rejects input with other than five levels, or whose last level is not "state".
 */
namespace SpreaderToolbox.MQTT.Diary
{
    public sealed class DiaryStateTopic : ITopic
    {
        public string Pattern
            => "spreader/{SpreaderIdentifier}/diary/{DiaryIdentifier}/state";

        public DiaryStateTopic()
        {
        }

        public DiaryStateTopic(string spreaderIdentifier, string diaryIdentifier)
        {
            SpreaderIdentifier = spreaderIdentifier;
            DiaryIdentifier = diaryIdentifier;
        }

        public string SpreaderIdentifier { get; set; }

        public string DiaryIdentifier { get; set; }

        public override string ToString() => Topic.Format(this);
    }
}
