/*
 * Adapts a received MQTTnet message to the string-and-bytes TryParse. It copies the payload
 * sequence into a new array and keeps the message's quality of service.
 */
using MQTTnet;
using MQTTnet.Protocol;
using System.Diagnostics.CodeAnalysis;

namespace SpreaderToolbox.MQTT.Messages
{
    public static class MessageParserExtensions
    {
        public static bool TryParse<TTopic, TPayload>(
            this IMessageParser parser,
            MqttApplicationMessage input,
            [MaybeNullWhen(false)] out Message<TTopic, TPayload> message
        ) where TTopic : ITopic, new()
            => parser.TryParse(input.Topic, System.Buffers.BuffersExtensions.ToArray(input.Payload), input.QualityOfServiceLevel, out message);
    }
}
