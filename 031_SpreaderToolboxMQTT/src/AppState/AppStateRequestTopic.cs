/*
 * The topic for alive-state requests about one spreader; ToString renders Pattern, whose
 * placeholder matches the SpreaderIdentifier property, through Topic.Format.
 */
namespace SpreaderToolbox.MQTT.AppState
{
    public class AppStateRequestTopic : ITopic
    {
        public string Pattern => "spreader/{SpreaderIdentifier}/appstate/request";

        /// <summary>
        /// Needed by the new() constraint that subscriptions and messages place on topic types.
        /// </summary>
        public AppStateRequestTopic()
        {
        }

        public AppStateRequestTopic(string spreaderIdentifier)
        {
            SpreaderIdentifier = spreaderIdentifier;
        }

        public string SpreaderIdentifier { get; set; }

        public override string ToString() => Topic.Format(this);
    }
}
