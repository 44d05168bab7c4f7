/*
 * Contract for turning requested working widths into spread-setting widths from a loaded lookup
 * table, and for pairing requested widths with filter elements that share the found width.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.System;
using System.Collections.Generic;

namespace Unit_Conversion.DependencyServices.ServiceInterfaces
{
    public interface ILookupService
    {
        void SetLookupData(IEnumerable<WorkingWidthLookupObject> data);

        IEnumerable<double> GetRealWorkingWidths(IEnumerable<double> workingWidth, string unitType);

        IEnumerable<KeyValuePair<double, SpreadSettingFilterElement>> GetDbRefObjects(IEnumerable<SpreadSettingFilterElement> elements, IEnumerable<double> workingWidths, string unitType);
    }
}
