/*
 * Keeps the latest unhandled message for each topic, replacing older ones, so subscribers that
 * arrive later can still receive it.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MQTTnet;

namespace SpreaderToolbox.MQTT
{
    public class MqttMessageCache : IMqttMessageCache
    {
        private readonly ConcurrentDictionary<string, MqttApplicationMessage> lastUnhandledMessages = new ConcurrentDictionary<string, MqttApplicationMessage>();
        public bool AddUnhandledMessage(MqttApplicationMessage message)
        {
            var added = true;
            // Returns true when the topic had no entry. Returns false when an existing message was
            // replaced, because the update delegate clears the added flag.
            lastUnhandledMessages.AddOrUpdate(message.Topic, message, (topic, old) => { added = false; return message; });
            return added;
        }

        public bool RemoveUnhandledMessage(string topic)
        {
            return lastUnhandledMessages.TryRemove(topic, out var msg);
        }

        /// <summary>
        /// Returns a copied list, so callers can handle the messages while the cache changes.
        /// </summary>
        public IList<MqttApplicationMessage> GetUnhandledMessages()
        {
            return lastUnhandledMessages.Select(i => i.Value).ToList();
        }
    }
}
