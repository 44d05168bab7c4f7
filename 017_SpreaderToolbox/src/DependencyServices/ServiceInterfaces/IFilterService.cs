/*
 * Declares a generic search over a MaterialTest list. It is driven by user input of any reference
 * type T and a mode string, and returns CountryRelation and MaterialTest pairs.
 */
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MaterialDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IFilterService
    {
        public List<KeyValuePair<CountryRelation, MaterialTest>> ExecuteSearch<
            T
        >(
            T userInput,
            List<MaterialTest> materialTestList,
            string mode
        ) where T : class;
    }
}
