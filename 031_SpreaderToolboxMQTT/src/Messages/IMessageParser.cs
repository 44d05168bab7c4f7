/*
 * Builds a typed Message from payload bytes plus either a raw topic string or an existing topic.
 * TryParse returns false when parsing fails, and in that case message may be null, as
 * MaybeNullWhen(false) states.
 */
using MQTTnet.Protocol;
using System.Diagnostics.CodeAnalysis;

namespace SpreaderToolbox.MQTT.Messages
{
    public interface IMessageParser
    {
        bool TryParse<TTopic, TPayload>(
            string topicInput,
            byte[] payloadInput,
            MqttQualityOfServiceLevel qualityOfServiceLevel,
            [MaybeNullWhen(false)] out Message<TTopic, TPayload> message)
            where TTopic : ITopic, new();

        /// <summary>
        /// This overload is for callers that already hold the typed topic instead of a topic
        /// string.
        /// </summary>
        bool TryParse<TTopic, TPayload>(
            TTopic topic,
            byte[] payloadInput,
            MqttQualityOfServiceLevel qualityOfServiceLevel,
            [MaybeNullWhen(false)] out Message<TTopic, TPayload> message)
            where TTopic : ITopic, new();
    }
}
