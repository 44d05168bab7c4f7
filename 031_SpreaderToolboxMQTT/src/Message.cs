/*
 * Wraps a typed topic and a typed payload, with an MQTT quality-of-service level, into an
 * immutable message. The non-generic Create helper lets callers leave out the type arguments,
 * which are inferred from the topic and payload.
 */
using MQTTnet.Protocol;
using SpreaderToolbox.MQTT.Messages;
using SpreaderToolbox.MQTT.Subscriptions;

namespace SpreaderToolbox.MQTT
{
    public static class Message
    {
        public static Message<TTopic, TPayload> Create<TTopic, TPayload> (
            TTopic topic,
            TPayload payload, 
            MqttQualityOfServiceLevel qualityOfServiceLevel = MqttQualityOfServiceLevel.AtLeastOnce)
            where TTopic : ITopic, new()
            => new Message<TTopic, TPayload>(topic, payload, qualityOfServiceLevel);
        
    }

    /// <summary>
    /// Both the helper and the constructor use AtLeastOnce as the quality of service when none is
    /// passed.
    /// </summary>
    public sealed class Message<TTopic, TPayload> where TTopic : ITopic, new()
    {
        public Message(
            TTopic topic,
            TPayload payload, 
            MqttQualityOfServiceLevel mqttQualityOfServiceLevel = MqttQualityOfServiceLevel.AtLeastOnce)
        {
            Topic = topic;
            Payload = payload;
            QualityOfServiceLevel = mqttQualityOfServiceLevel;
        }

        public TTopic Topic { get; }
        public TPayload Payload { get; }
        public MqttQualityOfServiceLevel QualityOfServiceLevel { get; }
    }
}
