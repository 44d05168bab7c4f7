/*
 * Application-wide event hub offering three events, for mobile test values, active diary change
 * and machine QR deletion, each with a Raise method named after it. It also exposes property
 * changes through INotifyPropertyChanged.
 */
using System;
using System.ComponentModel;
using SpreaderToolbox.Models.EventArguments;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IGlobalStateService : INotifyPropertyChanged
    {
        public void RaiseMobileTestValuesAvailable(
            MobileTestEventArgs mobileTestEventArgs
        );

        public void RaiseActiveDiaryChanged();

        void RaiseMachineQrDeleted();
        
        public event EventHandler<MobileTestEventArgs>
            MobileTestValuesAvailable;

        public event EventHandler ActiveDiaryChanged;
        
        public event EventHandler MachineQrDeleted;
    }
}
