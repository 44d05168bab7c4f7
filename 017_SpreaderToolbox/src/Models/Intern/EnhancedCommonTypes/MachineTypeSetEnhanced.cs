using Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MachineDependencies;

namespace SpreaderToolbox.Models.Intern.EnhancedCommonTypes
{
    /// <summary>
    /// A machine type with its discs as kept in the local database: with the local id and the
    /// version of the data, which decides when it is fetched again.
    /// </summary>
    public class MachineTypeSetEnhanced : MachineTypeSet
    {
        public string id { get; set; }

        public int version { get; set; }
    }
}
