/*
 * Maps requested working widths to spread-setting widths using a table that SetLookupData must
 * supply first. Both public methods pass each width through GetRealWorkingWidth, which checks the
 * table and the unit text and picks the narrowest spread-setting width whose range covers the
 * input. GetDbRefObjects then pairs each requested width with the filter elements whose meter
 * width equals that result.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.System;
using System;
using System.Collections.Generic;
using System.Linq;
using Unit_Conversion.DependencyServices.ServiceInterfaces;
using Unit_Conversion.Enums;
using Unit_Conversion.Exceptions;

namespace Unit_Conversion.Services
{
    public class LookupService : ILookupService
    {
        /// <summary>
        /// Null until SetLookupData runs. Setting it to null again makes later lookups throw.
        /// </summary>
        private IEnumerable<WorkingWidthLookupObject> _lookupTable;

        public void SetLookupData(IEnumerable<WorkingWidthLookupObject> lookupObjects)
        {
            _lookupTable = lookupObjects;
        }

        public IEnumerable<double> GetRealWorkingWidths(IEnumerable<double> workingWidths, string unitType)
        {
            List<double> result = new List<double>();

            foreach (var width in workingWidths)
            {
                var realWidth = GetRealWorkingWidth(width, unitType);

                // Widths with no matching row are dropped. An empty input returns an empty list
                // without any checks.
                if (realWidth != null)
                {
                    result.Add(realWidth.Value);
                }
            }

            return result;
        }

        public IEnumerable<KeyValuePair<double, SpreadSettingFilterElement>> GetDbRefObjects(IEnumerable<SpreadSettingFilterElement> elements, IEnumerable<double> workingWidths, string unitType)
        {
            List<KeyValuePair<double, SpreadSettingFilterElement>> result = new List<KeyValuePair<double, SpreadSettingFilterElement>>();

            foreach (var width in workingWidths)
            {
                var realWidth = GetRealWorkingWidth(width, unitType);

                if (realWidth != null)
                {
                    var objects = elements.Where(e => e.WorkingWidthMeter.Equals(realWidth)).ToList();

                    if (objects.Any())
                    {
                        foreach (var item in objects)
                        {
                            // The key is the requested width, not the looked-up one, and repeated
                            // input widths add repeated pairs.
                            result.Add(new KeyValuePair<double, SpreadSettingFilterElement>(width, item));
                        }
                    }

                }
            }

            return result;
        }

        private double? GetRealWorkingWidth(double workingWidth, string unitType)
        {
            if (_lookupTable == null)
            {
                throw new LookupTableNotInitialized();
            }

            MeasurementSystem parsedMeasurementSystem;
            // The text must parse as a MeasurementSystem name, ignoring case, such as "metric" or
            // "Imperial".
            if (string.IsNullOrEmpty(unitType) || !Enum.TryParse(unitType, true, out parsedMeasurementSystem))
            {
                throw new WrongUnitTypeException();
            }

            // The range is half-open, [GteStart, LtEnd), and the unit text matches ignoring case.
            // For example, rows [20,25) with width 24 and [23,30) with width 27 both cover 23.5,
            // which gives 24, while an input of 25 matches only the second row.
            var workingWidthLookupObj = _lookupTable
                .Where(v => v.GteStart <= workingWidth && v.LtEnd > workingWidth && v.UnitType.ToLower() == unitType.ToLower())
                .OrderBy(v => v.SpreadSettingWidth)
                .FirstOrDefault();

            return workingWidthLookupObj?.SpreadSettingWidth;
        }
    }
}
