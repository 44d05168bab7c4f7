using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;

namespace SpreaderToolbox.ArgusXTOnline.Calculation
{
    /// <summary>
    /// The throw distance and throwing angle of a sample, averaged over both sides and normalized
    /// for the fitted disc at its mean speed.
    /// </summary>
    public readonly struct NormalizedThrowingVector
    {
        public NormalizedThrowingVector(SpreadingSample sample)
        {
            var raw = new MonitoringVector<Raw>(
                (sample.throwDistance50Left + sample.throwDistance50Right) / 2.0,
                (sample.throwingAngle50CorrectedLeft + sample.throwingAngle50CorrectedRight) / 2.0);
            var discSpeed = (ushort)((sample.spreaderDiscSpeedLeft + sample.spreaderDiscSpeedRight) / 2);
            Value = raw.ToNormalized(sample.spreadingDisc, discSpeed);
        }

        public MonitoringVector<Normalized> Value { get; }
    }
}
