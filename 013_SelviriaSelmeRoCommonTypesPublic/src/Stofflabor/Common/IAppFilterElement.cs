/*
 * Contract for a filterable material entry with a country, a search name, machine types and many
 * nullable numbers. It repeats all six IMaterialTestResult members and all six INutrient members
 * with the same names and types. It adds further numbers such as caco3 and so3.
 */
using System.Collections.Generic;

// ReSharper disable InconsistentNaming

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common
{
    public interface IAppFilterElement
    {
        double? acWeite50 { get; set; }
        double? acWinkel50 { get; set; }
        double? awMittel { get; set; }
        string country { get; set; }
        double? kdMittel { get; set; }
        List<string> machineTypes { get; set; }
        double? massAma { get; set; }
        double? ca { get; set; }
        double? cao { get; set; }
        double? caco3 { get; set; }
        double? k { get; set; }
        double? mgo { get; set; }
        double? mgco3 { get; set; }
        double? n { get; set; }
        double? p { get; set; }
        double? p205 { get; set; }
        double? s { get; set; }
        double? so3 { get; set; }
        string searchName { get; set; }
        double? weight1L { get; set; }
    }
}
