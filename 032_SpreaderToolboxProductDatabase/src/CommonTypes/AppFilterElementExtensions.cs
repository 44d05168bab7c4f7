/*
 * Classifies a fertilizer record as Duenger, SonderFein or SonderGrob. The switch arms are tested
 * in order and the first match wins, so a calFactor of 1.3 or more yields SonderGrob before
 * materialType is looked at.
 */
using System;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

namespace SpreaderToolbox.ProductDatabase.CommonTypes;

/// <summary>
/// A null record or an empty materialType yields Duenger. The massAma-under-3 test only counts once
/// materialType is non-empty and neither SonderFein test has matched.
/// </summary>
public static class AppFilterElementExtensions
{
    /// Specialized fertilizer core calibration factor used by sondergroß streugut
    private const double SONDER_GROB_CALIBRATION_FACTOR = 1.3;

    /// <summary>
    /// Determines the <see cref="StreugutType"/> of the supplied fertilizer.
    /// </summary>
    public static StreugutType GetStreugutType(this AppFilterElement? material) =>
        material switch
        {
            ({calFactor: >= SONDER_GROB_CALIBRATION_FACTOR}) => StreugutType.SonderGrob,
            _ when String.IsNullOrEmpty(material?.materialType) => StreugutType.Duenger,
            _ when material.materialType.Equals("schneckenkorn", StringComparison.OrdinalIgnoreCase) => StreugutType.SonderFein,
            _ when material.materialType.Contains("saatgut", StringComparison.OrdinalIgnoreCase) &&
                   material.kdMittel < 2.5 => StreugutType.SonderFein,
            _ when material.massAma < 3 => StreugutType.SonderGrob,
            _ => StreugutType.Duenger
        };
}
