/*
 * Finds the disc conversion entry whose discType equals the given one and whose material and
 * sample lists both contain the filter element's values. It returns null when nothing matches,
 * including when the filter element is null.
 */
using System;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using System.Linq;

namespace Selviria.SelmeRo.CalibrationFactorCalculation
{
    public static class ZgBDiscAdjustment
    {
        public static DiscAdjustment GetDiscAdjustment(string discType , AppFilterElement appFilterElement)
        {
            return ZgBUltraUmrechnung.discUmrechnungs.FirstOrDefault(x =>
            x.discType == discType &&
            x.materialTypes.Contains(appFilterElement?.materialType)
            && x.sampleTypes.Contains(appFilterElement?.sampleType));
        }
    }
}
