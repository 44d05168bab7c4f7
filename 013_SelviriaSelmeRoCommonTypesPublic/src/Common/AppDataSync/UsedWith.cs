/*
 * Obsolete IUsedWith implementation that pairs a document id with the list of ids it is used with.
 */
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Common.Interfaces;

namespace Selviria.SelmeRo.CommonTypes.Public.Common.AppDataSync
{
    [global::System.Obsolete]
    public class UsedWith : IUsedWith
    {
        public string id { get; set; }
        public List<string> usedWith { get; set; }

        public UsedWith()
        {
        }
    }
}
