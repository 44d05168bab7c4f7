/*
 * Tells whether a profile is metric by comparing unitType, ignoring case, with the Metric enum
 * name, so "metric" and "METRIC" both match. A null profile throws.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using System;
using Unit_Conversion.Enums;

namespace SpreaderToolbox.Extensions
{
    public static class MachineProfileExtension
    {
        public static bool IsProfileMetric(this MachineProfile machineProfile)
        {
            if (machineProfile is null)
            {
                throw new NullReferenceException("Machine profile can't be null to check unit type");
            }
            return machineProfile.unitType.Equals(MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
