/*
 * Carries the connection state that the service reports through its ConnectivityChanged event.
 */
using System;

namespace SpreaderToolbox.MQTT
{
    public sealed class MqttConnectivityEventArgs : EventArgs
    {
        public MqttConnectionState ConectionState { get; }
        public MqttConnectivityEventArgs(MqttConnectionState conectionState) => ConectionState = conectionState;
    }
}
