// ReSharper disable InconsistentNaming

namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MaterialDependencies
{
    /// <summary>
    /// Six optional nutrient contents, where null means no value and is distinct from zero.
    /// </summary>
    public interface INutrient
    {
        double? cao { get; set; }
        double? k { get; set; }
        double? mgo { get; set; }
        double? n { get; set; }
        double? p { get; set; }
        double? s { get; set; }
    }
}
