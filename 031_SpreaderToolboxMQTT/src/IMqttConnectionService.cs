/*
 * The broker connection contract: start and stop, connectivity state and events, and typed
 * subscribe and publish.
 */
using SpreaderToolbox.MQTT.Subscriptions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.MQTT
{
    public interface IMqttConnectionService : IDisposable
    {
        event EventHandler<MqttConnectivityEventArgs> ConnectivityChanged;

        bool IsConnected { get; }

        Task Start(CancellationToken cancellationToken = default);

        Task Stop(CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a handle that the alive-status service disposes in Remove and Dispose.
        /// </summary>
        Task<IAsyncDisposable> Subscribe<TTopic, TPayload>(ISubscriptionHandle<TTopic, TPayload> subscription)
            where TTopic : ITopic, new();

        Task Publish<TTopic, TPayload>(Message<TTopic, TPayload> message) where TTopic : ITopic, new();
    }
}
