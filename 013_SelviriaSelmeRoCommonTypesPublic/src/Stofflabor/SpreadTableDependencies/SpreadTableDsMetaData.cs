/*
 * Holds metadata for a spread table reference: a list of disc type strings and nullable flags for
 * public, customer and print use.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadTableDependencies
{
    public class SpreadTableDsMetaData
    {
        public List<string> discTypes { get; set; }
        public bool? useForPublic { get; set; }
        public bool? useForCustomer { get; set; }
        public bool? useForPrint { get; set; }
    }
}
