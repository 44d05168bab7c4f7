/*
 * Extends DbRef with a SpreadTableDsMetaData block.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadTableDependencies
{
    public class SprdTableDsDbRef : DbRef
    {
        public SpreadTableDsMetaData metaData { get; set; }
    }
}
