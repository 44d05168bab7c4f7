/*
 * Wraps an IBluetoothLE so that its Adapter becomes a ThreadAwareAdapter, while state,
 * availability and the StateChanged event pass straight through to the wrapped instance.
 */
using Selviria.IoM.AppFramework.Core.Threading;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;

namespace Selviria.IoM.AppFramework.BLE.Hardware.ThreadAware
{
    internal sealed class ThreadAwareBluetoothLE : IBluetoothLE
    {
        private readonly IBluetoothLE wrapped;

        /// <summary>
        /// Without an explicit instance, the plugin's process-wide CrossBluetoothLE.Current is
        /// wrapped.
        /// </summary>
        public ThreadAwareBluetoothLE(IMainAndPoolSchedulerPair schedulerPair) : this(schedulerPair, Plugin.BLE.CrossBluetoothLE.Current)
        {
        }

        public ThreadAwareBluetoothLE(IMainAndPoolSchedulerPair schedulerPair, IBluetoothLE wrapped)
        {
            this.wrapped = wrapped;
            this.Adapter = new ThreadAwareAdapter(schedulerPair, wrapped.Adapter);
        }

        /// <summary>
        /// Handlers are attached to the wrapped object itself, so the sender they see is whatever
        /// the wrapped instance passes, never this wrapper.
        /// </summary>
        public event EventHandler<BluetoothStateChangedArgs> StateChanged
        {
            add => wrapped.StateChanged += value;
            remove => wrapped.StateChanged -= value;
        }

        public Plugin.BLE.Abstractions.Contracts.BluetoothState State => wrapped.State;

        public bool IsAvailable => wrapped.IsAvailable;

        public bool IsOn => wrapped.IsOn;

        public Plugin.BLE.Abstractions.Contracts.IAdapter Adapter { get; }
    }
}
