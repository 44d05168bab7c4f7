/*
 * The topic on which apps publish alive states for one spreader; ToString renders Pattern through
 * Topic.Format.
 */
namespace SpreaderToolbox.MQTT.AppState
{
    public class AppStateTopic : ITopic
    {
        public string Pattern => "spreader/{SpreaderIdentifier}/appstate/";

        /// <summary>
        /// Needed by the new() constraint on topic types.
        /// </summary>
        public AppStateTopic()
        {
        }

        public AppStateTopic(string spreaderIdentifier)
        {
            SpreaderIdentifier = spreaderIdentifier;
        }

        public string SpreaderIdentifier { get; set; }

        public override string ToString() => Topic.Format(this);
    }
}
