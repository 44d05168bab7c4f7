/*
 * Extends DbRef with a metaData block holding data-sheet details: a nullable useInDataSheet flag,
 * a disc type string and a nullable working width.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.DataSheetSependencies
{
    public class DsDbRef: DbRef
    {
        public DsDbRefMetaData metaData { get; set; }
    }

    public class DsDbRefMetaData
    {
        public bool? useInDataSheet { get; set; }

        public string discType { get; set; }

        public double? workingWidth { get; set; }
    }
}
