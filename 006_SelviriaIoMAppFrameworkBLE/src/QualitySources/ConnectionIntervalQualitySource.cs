/*
 * Rates the link by the connection interval reported by the ICan2BtStatus object: the shorter the
 * interval, the better the level. Every PropertyChanged on that status raises
 * CurrentQualityChanged, whichever property changed, so listeners may be notified while the level
 * stays the same. Dispose unsubscribes.
 */
using Selviria.IoM.AppFramework.BLE.Hardware;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Selviria.IoM.AppFramework.Core;
using System;
using System.ComponentModel;

namespace Selviria.IoM.AppFramework.BLE.QualitySources
{
    internal class ConnectionIntervalQualitySource : SafeDisposable, IConnectionQualitySource
    {
        public event EventHandler CurrentQualityChanged;

        public const double THRESHOLD_GOOD = 15;
        public const double THRESHOLD_SUFFICIENT = 30;

        private readonly ICan2BtStatus status;

        public ConnectionIntervalQualitySource(ICan2BtStatus status)
        {
            this.status = status;
            this.status.PropertyChanged += OnStatusPropertyChanged;
        }

        public QualityLevel CurrentQuality
        {
            get
            {
                // Both bounds are inclusive: 15 gives GOOD, 22.5 and 30 give SUFFICIENT, and 30.01
                // gives INSUFFICIENT.
                double ms = this.status.ActualConnectionInterval;

                if (ms <= THRESHOLD_GOOD)
                {
                    return QualityLevel.GOOD;
                }
                else if (ms <= THRESHOLD_SUFFICIENT)
                {
                    return QualityLevel.SUFFICIENT;
                }

                return QualityLevel.INSUFFICIENT;
            }
        }

        protected override void Dispose(bool disposing)
        {
            this.status.PropertyChanged -= OnStatusPropertyChanged;
        }

        private void OnStatusPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.CurrentQualityChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
