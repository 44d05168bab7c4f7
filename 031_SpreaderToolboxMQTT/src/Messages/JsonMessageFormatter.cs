/*
 * Builds an MQTTnet application message from a typed topic and payload. Topic.Format renders the
 * topic, the payload is serialized to JSON bytes, and quality of service defaults to
 * at-least-once.
 */
using Selviria.IoM.AppFramework.Core.Json;
using MQTTnet;
using MQTTnet.Protocol;

namespace SpreaderToolbox.MQTT.Messages
{
    public sealed class JsonMessageFormatter : IMessageFormatter
    {
        private readonly IJsonFactory jsonFactory;

        public JsonMessageFormatter(IJsonFactory jsonFactory)
        {
            this.jsonFactory = jsonFactory;
        }

        public MqttApplicationMessage Format<TTopic, TPayload>(
            TTopic topic,
            TPayload payload,
            MqttQualityOfServiceLevel qualityOfServiceLevel = MqttQualityOfServiceLevel.AtLeastOnce
        ) where TTopic : ITopic, new()
            => new MqttApplicationMessage
            {
                // Asks the factory for a serializer named "MQTT" on every call, and wraps the
                // resulting byte array in a ReadOnlySequence for the message body.
                Topic = Topic.Format(topic),
                Payload = new System.Buffers.ReadOnlySequence<byte>(jsonFactory.CreateSerializer("MQTT").SerializeToBytes(payload)),
                ContentType = "application/json",
                QualityOfServiceLevel = qualityOfServiceLevel
            };
    }
}
