/*
 * Turns incoming MQTT topic strings and JSON bodies into typed Message instances. The string
 * overload first matches the topic against TTopic's pattern through Topic.TryParse, then hands the
 * filled topic to the second overload. That overload deserializes the body with the factory's
 * "MQTT" deserializer. A topic mismatch, a throwing deserializer or a null payload each end as
 * false with a null message; on success, topic, payload and quality of service are wrapped
 * together.
 */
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
            // A topic of the wrong shape stops here, before the payload is read: a ".../command"
            // string checked against DiaryStateTopic fails on its last level.
            if (!Topic.TryParse(topicInput, out TTopic topic))
            {
                message = null;
                return false;
            }

            return TryParse(topic, payloadInput, qualityOfServiceLevel, out message);
        }

        /// <summary>
        /// Callers that already hold a topic object can use this overload and skip the string
        /// match.
        /// </summary>
        public bool TryParse<TTopic, TPayload>(
            TTopic topic,
            byte[] payloadInput,
            MqttQualityOfServiceLevel qualityOfServiceLevel,
            [MaybeNullWhen(false)] out Message<TTopic, TPayload> message
        ) where TTopic : ITopic, new()
        {
            // Any deserialization exception is folded into a false result. The caller only ever
            // sees false, never the error.
            // A payload that fails to deserialize or is null counts as a failure.
            if (!TryParsePayload(payloadInput, out TPayload payload) || payload is null)
            {
                message = null;
                return false;
            }

            message = new Message<TTopic, TPayload>(topic, payload, qualityOfServiceLevel);

            return true;
        }

        private bool TryParsePayload<TPayload>(byte[] payload, [MaybeNullWhen(false)] out TPayload result)
        {
            try
            {
                // Creates a fresh deserializer for each payload, keyed by the name "MQTT".
                result = jsonFactory.CreateDeserializer("MQTT").Deserialize<TPayload>(payload);
                return true;
            }
            catch
            {
                // The out value must still be assigned here; default is null for reference payload
                // types.
                result = default;
                return false;
            }
        }
    }
}
