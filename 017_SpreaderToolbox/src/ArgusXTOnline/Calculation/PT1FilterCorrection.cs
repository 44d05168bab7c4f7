using System;
using Selviria.SelmeRo.SpreadTestCalculation.Public;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;

namespace SpreaderToolbox.ArgusXTOnline.Calculation
{
    /// <summary>
    /// The PT1 filter value moved by the setting changes of a mobile test: the value is taken back
    /// to the disc at the measured disc speed, turned by the throwing direction change and
    /// normalized again at the disc speed changed by the disc speed change. A disc speed below 0 or
    /// above ushort.MaxValue throws OverflowException.
    /// </summary>
    public readonly struct PT1FilterCorrection
    {
        public PT1FilterCorrection(MonitoringVector<Normalized> previous, double discSpeedChange, int throwingDirectionChange,
                                   Discs disc, ushort discSpeed, ushort nominalDiscSpeed)
        {
            NominalDiscSpeed = nominalDiscSpeed;
            DiscSpeed = checked((ushort)(discSpeed + discSpeedChange));

            var (width, angle) = previous.ToRaw(disc, discSpeed);
            Value = new MonitoringVector<Raw>(width, angle + throwingDirectionChange).ToNormalized(disc, DiscSpeed);
        }

        public ushort NominalDiscSpeed { get; }

        public ushort DiscSpeed { get; }

        public MonitoringVector<Normalized> Value { get; }

        public static implicit operator MonitoringVector<Normalized>(PT1FilterCorrection correction) => correction.Value;

        public override string ToString() => Value.ToString();
    }
}
