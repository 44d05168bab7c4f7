/*
 * Turns each connection message into a new connection state object, handing each state the
 * dependencies it uses along with the dispatcher passed in. It can also build a Disconnected state
 * straight from a peripheral, without a message.
 */
using Selviria.IoM.AppFramework.BLE.Filters;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;
using Plugin.BLE.Abstractions.Contracts;
using System;

namespace Selviria.IoM.AppFramework.BLE.Connection
{
    /// <summary>
    /// <see cref="StateDispatcher"/> use this factory to create new <see cref="IConnectionState"/>
    /// instances from <see cref="Message"/> instances.
    /// </summary>
    internal class StateFactory : IStateFactory
    {
        private readonly IAdapter adapter;
        private readonly IFilterController filterController;
        private readonly IConnectionStorage connectionStorage;
        private readonly ILoggerFactory loggerFactory;
        private readonly IConfigurationCollection configurationCollection;

        public StateFactory(IBluetoothLE implementation, IFilterController filterController, IConnectionStorage connectionStorage, ILoggerFactory loggerFactory, IConfigurationCollection configurationCollection)
        {
            // The adapter is read once here; a null adapter fails construction with
            // ArgumentNullException.
            adapter = implementation.Adapter ?? throw new ArgumentNullException("implementation.Adapter");
            this.filterController = filterController;
            this.connectionStorage = connectionStorage;
            this.loggerFactory = loggerFactory;
            this.configurationCollection = configurationCollection;
        }

        /// <summary>
        /// Connecting gets the adapter, filter controller and configuration. Disconnecting gets the
        /// adapter, Disconnected gets the connection storage, and Connected gets only logging. Any
        /// other message type throws InvalidOperationException.
        /// </summary>
        public IConnectionState Create(Message message, IStateDispatcher stateDispatcher) => message switch
        {
            ConnectMessage connect => new Connecting(connect, stateDispatcher, loggerFactory, adapter, filterController, configurationCollection),
            ConnectedMessage connected => new Connected(connected, stateDispatcher, loggerFactory),
            DisconnectMessage disconnect => new Disconnecting(disconnect, stateDispatcher, loggerFactory, adapter),
            DisconnectedMessage disconnected => new Disconnected(disconnected, stateDispatcher, loggerFactory, connectionStorage),
            _ => throw new InvalidOperationException($"Can't create a connection state for unknown message {message.GetType().FullName}"),
        };

        /// <summary>
        /// Takes the peripheral directly instead of a DisconnectedMessage, with the same storage
        /// and logger factory as the message-based case.
        /// </summary>
        public IDisconnected CreateDisconnected(IBlePeripheral peripheral, IStateDispatcher stateDispatcher)
        {
            return new Disconnected(peripheral, stateDispatcher, loggerFactory, connectionStorage);
        }
    }
}
