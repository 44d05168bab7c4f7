/*
 * Obsolete change set for a collection: full items to create or update, and ids of items to
 * delete.
 */
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Common.AppDataSync
{
    [global::System.Obsolete]
    public class CollectionUpdateObject<T>
    {
        public List<T> create { get; set; }
        public List<T> update { get; set; }
        public List<string> delete { get; set; }
    }
}
