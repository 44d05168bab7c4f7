using Selviria.IoM.AppFramework.Core.Json;
using MQTTnet.Protocol;
using System.Diagnostics.CodeAnalysis;

namespace SpreaderToolbox.MQTT.Messages
{
    public sealed class JsonMessageParser : IMessageParser
    {
        private readonly IJsonFactory jsonFactory;

        public JsonMessageParser(IJsonFactory jsonFactory)
        {
            this.jsonFactory = jsonFactory;
        }

        public bool TryParse<TTopic, TPayload>(
            string topicInput,
            byte[] payloadInput,
            MqttQualityOfServiceLevel qualityOfServiceLevel,
            [MaybeNullWhen(false)] out Message<TTopic, TPayload> message
        ) where TTopic : ITopic, new()
        {
            // A topic string that doesn't fit the TTopic pattern is rejected before the payload is
            // deserialized.
            if (!Topic.TryParse(topicInput, out TTopic topic))
            {
                message = null;
                return false;
            }

            return TryParse(topic, payloadInput, qualityOfServiceLevel, out message);
        }

        public bool TryParse<TTopic, TPayload>(
            TTopic topic,
            byte[] payloadInput,
            MqttQualityOfServiceLevel qualityOfServiceLevel,
            [MaybeNullWhen(false)] out Message<TTopic, TPayload> message
        ) where TTopic : ITopic, new()
        {
            // Any deserialization exception is folded into a default value. The caller only ever
            // sees false, never the error.
            var payload = ParsePayload<TPayload>(payloadInput);

            // A payload equal to default(TPayload) counts as a failure. For value-type payloads
            // this also rejects valid messages such as 0 or false.
            if (Equals(payload, default(TPayload)))
            {
                message = null;
                return false;
            }

            message = new Message<TTopic, TPayload>(topic, payload, qualityOfServiceLevel);

            return true;
        }

        private TPayload ParsePayload<TPayload>(byte[] payload)
        {
            try
            {
                return jsonFactory.CreateDeserializer("MQTT").Deserialize<TPayload>(payload);
            }
            catch
            {
                return default;
            }
        }
    }
}
