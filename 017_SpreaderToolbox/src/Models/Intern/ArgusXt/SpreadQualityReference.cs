using System;

namespace SpreaderToolbox.Models.Intern.ArgusXt
{
    /// <summary>
    /// One point of the spread quality chart: the normalised throwing width and angle of a
    /// reference, how good its distribution was and where it came from.
    /// </summary>
    public class SpreadQualityReference
    {
        public DateTime createdAt { get; set; }

        public DistributionQuality distributionQuality { get; set; }

        public QualitySource qualitySource { get; set; }

        public double? normalizedThrowingAngleSk { get; set; }

        public double? normalizedThrowingWidthSk { get; set; }
    }
}
