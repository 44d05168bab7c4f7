/*
 * Formats an already-built Message in one call by passing its topic, payload and quality of
 * service on to the formatter.
 */
using MQTTnet;

namespace SpreaderToolbox.MQTT.Messages
{
    public static class MessageFormatterExtensions
    {
        public static MqttApplicationMessage Format<TTopic, TPayload>(
            this IMessageFormatter formatter,
            Message<TTopic, TPayload> message
        ) where TTopic : ITopic, new()
            => formatter.Format(message.Topic, message.Payload, message.QualityOfServiceLevel);
    }
}
