/*
 * Maps each QualitySource to the SpreadingReferenceType of a spreading reference, with Probe and
 * SpreadTable both mapping to InitialDiaryReference.
 */
using System;
using SpreaderToolbox.Models.Intern.ArgusXt;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models
{
    public static class QualitySourceExtensions
    {
        /// <summary>
        /// Any value outside the four listed cases, such as an integer cast to QualitySource,
        /// throws ArgumentOutOfRangeException instead of yielding a default.
        /// </summary>
        public static SpreadingReferenceType ToSpreadingReferenceType(this QualitySource qualitySource) =>
            qualitySource switch
            {
                QualitySource.Probe => SpreadingReferenceType.InitialDiaryReference,
                QualitySource.SpreadTable => SpreadingReferenceType.InitialDiaryReference,
                QualitySource.EasyCheck => SpreadingReferenceType.EasyCheck,
                QualitySource.MobileTestKit => SpreadingReferenceType.MobileTestRig,
                _ => throw new ArgumentOutOfRangeException(nameof(qualitySource), qualitySource,
                    $"{qualitySource} is no valid {nameof(QualitySource)} value"),
            };
    }
}
