/*
 * Acts as a shared hub through which parts of the app signal each other. Callers report mobile
 * test values, active diary changes and machine QR deletions through the Raise methods, and
 * subscribers receive them as events. The BLE reconnect flag notifies bindings through
 * SetProperty, which raises PropertyChanged only when the value actually changes. Raising an event
 * that has no subscribers does nothing.
 */
using Prism.Mvvm;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Models.EventArguments;
using System;

namespace SpreaderToolbox.Services.System
{
    public class GlobalStateService : BindableBase, IGlobalStateService
    {
        public event EventHandler<MobileTestEventArgs> MobileTestValuesAvailable;
        public event EventHandler ActiveDiaryChanged;
        public event EventHandler MachineQrDeleted;

        private bool _attemptingBleReconnect;
        public bool attemptingBleReconnect
        {
            get => _attemptingBleReconnect;
            set => SetProperty(ref _attemptingBleReconnect, value);
        }

        public void RaiseMobileTestValuesAvailable(MobileTestEventArgs mobileTestEventArgs)
        {
            MobileTestValuesAvailable?.Invoke(this, mobileTestEventArgs);
        }

        public void RaiseActiveDiaryChanged()
        {
            ActiveDiaryChanged?.Invoke(this, new EventArgs());
        }

        public void RaiseMachineQrDeleted()
        {
            MachineQrDeleted?.Invoke(this, new EventArgs());
        }
    }
}
