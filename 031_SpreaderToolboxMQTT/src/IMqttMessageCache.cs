/*
 * Stores MQTT messages that were left unhandled. Removal goes by topic string, and add and remove
 * report success as a bool.
 */
using MQTTnet;
using System.Collections.Generic;

namespace SpreaderToolbox.MQTT
{
    public interface IMqttMessageCache
    {
        bool AddUnhandledMessage(MqttApplicationMessage message);

        bool RemoveUnhandledMessage(string topic);

        IList<MqttApplicationMessage> GetUnhandledMessages();
    }
}
