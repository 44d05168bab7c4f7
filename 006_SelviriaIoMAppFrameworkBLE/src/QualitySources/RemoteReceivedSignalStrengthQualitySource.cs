/*
 * Feeds the base class the adapter's raw RSSI from the ICan2BtStatus object, so the base
 * thresholds rate that reading. Any property change on the status triggers a quality-changed
 * notification, and Dispose unsubscribes.
 */
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Selviria.IoM.AppFramework.Core;
using System.ComponentModel;

namespace Selviria.IoM.AppFramework.BLE.QualitySources
{
    internal class RemoteReceivedSignalStrengthQualitySource : BaseReceivedSignalStrengthQualitySource
    {
        private readonly ICan2BtStatus status;

        public RemoteReceivedSignalStrengthQualitySource(ICan2BtStatus status)
        {
            this.status = status;
            this.status.PropertyChanged += OnStatusPropertyChanged;
        }

        protected override sbyte CurrentReceivedSignalStrength => this.status.AdapterRawRssi;

        protected override void Dispose(bool disposing)
        {
            this.status.PropertyChanged -= OnStatusPropertyChanged;
        }

        private void OnStatusPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseCurrentQualityChanged();
        }
    }
}
