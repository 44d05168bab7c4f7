/*
 * Topic for one diary's history updates. Topic fills or reads both identifiers by reflection, so
 * ("s1", "d7") yields "spreader/s1/diary/d7/history".
 */
namespace SpreaderToolbox.MQTT.HistoryElements
{
    public class HistoryElementStateTopic : ITopic
    {
        public string Pattern
            => "spreader/{SpreaderIdentifier}/diary/{DiaryIdentifier}/history";

        public HistoryElementStateTopic()
        {
        }

        public HistoryElementStateTopic(string spreaderIdentifier, string diaryIdentifier)
        {
            SpreaderIdentifier = spreaderIdentifier;
            DiaryIdentifier = diaryIdentifier;
        }

        public string SpreaderIdentifier { get; set; }

        public string DiaryIdentifier { get; set; }

        public override string ToString() => Topic.Format(this);
    }
}
