/*
 * Pairs the topic to subscribe to with a callback that handles each typed message and returns a
 * bool.
 */
namespace SpreaderToolbox.MQTT.Subscriptions
{
    public interface ISubscriptionHandle<TTopic, TPayload>
        where TTopic : ITopic, new()
    {
        TTopic Topic { get; }

        bool Handle(Message<TTopic, TPayload> message);
    }
}
