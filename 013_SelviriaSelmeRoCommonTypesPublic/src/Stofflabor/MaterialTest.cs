using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.StringConstants;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.MaterialTestDependencies;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor
{
    /// <summary>
    /// Lab material test stored in "materialTest": the tested supply row and its results.
    /// </summary>
    public class MaterialTest : GeneralHeader
    {
        public SupplyRow supplyRow { get; set; }
        public MaterialTestResult materialTestResult { get; set; }

        public override string collection => CollectionDbRefNames.MaterialTest;
    }
}
