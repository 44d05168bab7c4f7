/*
 * Country-specific naming: a country, a name and a print priority, all as strings.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MaterialDependencies
{
    public interface ICountryRelation
    {
        string country { get; set; }
        string name { get; set; }
        string printPriority { get; set; }
    }
}
