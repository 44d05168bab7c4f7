namespace SpreaderToolbox.MQTT
{
    /// <summary>
    /// Connection states of this session.
    /// </summary>
    public enum MqttConnectionState
    {
        /// <summary>
        /// Not connected and not receiving messages.
        /// </summary>
        NONE,

        /// <summary> The session is connected to the mqtt broker. </summary>
        CONNECTED,

        /// <summary> Session is disconnected and accessible. </summary>
        DISCONNECTED,

        /// <summary> Session is disconnected and not accessible. </summary>
        NOT_AVAILABLE,

        /// <summary> Connected handler ran, but the client does not report itself connected. </summary>
        UNKNOWN,

        /// <summary> The connection dropped without a normal disconnect; reconnecting is under way. </summary>
        CONNECTION_LOST
    }
}
