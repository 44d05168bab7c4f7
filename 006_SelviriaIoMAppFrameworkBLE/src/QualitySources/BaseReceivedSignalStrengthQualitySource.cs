/*
 * Turns a signal strength reading supplied by a subclass into a QualityLevel, and gives subclasses
 * RaiseCurrentQualityChanged to notify listeners when that reading may have changed.
 */
using System;
using Selviria.IoM.AppFramework.Core;

namespace Selviria.IoM.AppFramework.BLE.QualitySources
{
    internal abstract class BaseReceivedSignalStrengthQualitySource : SafeDisposable, IConnectionQualitySource
    {
        public event EventHandler CurrentQualityChanged;

        public const sbyte THRESHOLD_GOOD = -70;
        public const sbyte THRESHOLD_SUFFICIENT = -90;

        public QualityLevel CurrentQuality
        {
            get
            {
                // GOOD needs a value strictly above -70, and SUFFICIENT covers -70 down to -90
                // inclusive: -69 is GOOD, -70 and -90 are SUFFICIENT, and -91 is INSUFFICIENT.
                sbyte rssi = CurrentReceivedSignalStrength;

                if (rssi > THRESHOLD_GOOD)
                {
                    return QualityLevel.GOOD;
                }
                else if (rssi >= THRESHOLD_SUFFICIENT)
                {
                    return QualityLevel.SUFFICIENT;
                }

                return QualityLevel.INSUFFICIENT;
            }
        }

        protected abstract sbyte CurrentReceivedSignalStrength { get; }

        protected void RaiseCurrentQualityChanged()
        {
            this.CurrentQualityChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
