/*
 * Topic for a diary's ArgusXT value state. Topic.Format and Topic.TryParse bind the two braced
 * pattern levels to SpreaderIdentifier and DiaryIdentifier, so ("s1", "d7") formats as
 * "spreader/s1/diary/d7/argusxtvalues".
 */
namespace SpreaderToolbox.MQTT.ArgusXT
{
    public class ArgusXtValueStateTopic : ITopic
    {
        public string Pattern
            => "spreader/{SpreaderIdentifier}/diary/{DiaryIdentifier}/argusxtvalues";

        /// <summary>
        /// Needed for the new() constraint: Topic.TryParse creates an empty instance and then fills
        /// it.
        /// </summary>
        public ArgusXtValueStateTopic()
        {
        }

        public ArgusXtValueStateTopic(string spreaderIdentifier, string diaryIdentifier)
        {
            SpreaderIdentifier = spreaderIdentifier;
            DiaryIdentifier = diaryIdentifier;
        }

        public string SpreaderIdentifier { get; set; }

        public string DiaryIdentifier { get; set; }

        public override string ToString() => Topic.Format(this);
    }
}
