/*
 * Holds three nullable flags for use in a data sheet, a service sheet and a spread table.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies
{
    public class UsableFor
    {
        public bool? dataSheet { get; set; }
        public bool? serviceSheet { get; set; }
        public bool? spreadTable { get; set; }

    }
}
