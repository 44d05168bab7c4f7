/*
 * Turns a typed topic and payload into an MQTTnet application message; quality of service is
 * at-least-once unless the caller passes another level.
 */
using MQTTnet;
using MQTTnet.Protocol;

namespace SpreaderToolbox.MQTT.Messages
{
    public interface IMessageFormatter
    {
        MqttApplicationMessage Format<TTopic, TPayload>(
            TTopic topic,
            TPayload payload,
            MqttQualityOfServiceLevel qualityOfServiceLevel = MqttQualityOfServiceLevel.AtLeastOnce)
            where TTopic : ITopic, new();
    }
}
