/*
 * Flat record for one material entry in the app filter, combining identifiers, country data,
 * numeric values, spread settings and mix components. It implements four interfaces so that it can
 * itself serve as the reference entry in a search. SearchHelper.FindSimilar reads its machine
 * types, names, country lists and numeric values, and writes the result back into rank.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common.Easymix;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MaterialDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.MaterialTestDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadTableDependencies;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

public class AppFilterElement : ICountryRelation, INutrient, IMaterialTestResult, IAppFilterElement
{
    public string? id { get; set; }
    public string? imageName { get; set; }

    public string? materialType { get; set; }

    public string? sampleType { get; set; }

    public string? productCode { get; set; }

    public string? materialTestId { get; set; }

    public SprdTableDsDbRef? dataSheet { get; set; }

    public string? countryRelId { get; set; }

    public string? country { get; set; }

    public string? name { get; set; }

    public string? customname { get; set; }

    public string? printPriority { get; set; }


    /// <summary>
    /// FindSimilar splits the filter's searchName into tokens and checks each one against this
    /// value. Each token found here adds 15, half the weight of a token found in name.
    /// </summary>
    public string? searchName { get; set; }

    public double? ca { get; set; }

    public double? cao { get; set; }

    public double? caco3 { get; set; }

    public double? k { get; set; }

    public double? mgo { get; set; }

    public double? mgco3 { get; set; }

    public double? n { get; set; }

    public double? p { get; set; }

    public double? p205 { get; set; }

    public double? s { get; set; }

    public double? so3 { get; set; }

    public double? weight1L { get; set; }

    public double? massAma { get; set; }

    public double? kdMittel { get; set; }

    public double? awMittel { get; set; }

    public double? acWinkel50 { get; set; }

    public double? acWeite50 { get; set; }

    public double? calFactor { get; set; }

    public SliderPositionFunctionDescription? sliderPositionFunctionDescription { get; set; }
    
    public List<SpreadSettingFilterElement>? spreadSettingFilterElements { get; set; }

    /// <summary>
    /// When this list is non-empty, FindSimilar drops the element unless the list contains the
    /// filter's country. This check runs only when both countries are set.
    /// </summary>
    public List<string>? countriesIncludeOnly { get; set; }

    public List<string>? countriesExcluded { get; set; }

    /// <summary>
    /// FindSimilar skips the element when this list is non-empty and shares no entry with the
    /// filter's list. A null list always passes, but an empty list is skipped.
    /// </summary>
    public List<string>? machineTypes { get; set; }

    public List<string>? sharedKeys { get; set; }

    public List<AppFilterMixComponent>? appFilterMixComponents { get; set; }

    /// <summary>
    /// FindSimilar resets this to 0 and then recomputes it, so it only holds the score from the
    /// most recent search.
    /// </summary>
    public double? rank { get; set; }


}
