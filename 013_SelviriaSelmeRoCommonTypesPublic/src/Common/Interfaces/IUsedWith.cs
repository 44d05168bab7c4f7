/*
 * Read-only view of an id and the list of ids it is used with.
 */
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Common.Interfaces
{
    public interface IUsedWith
    {
        string id { get; }
        List<string> usedWith { get; }
    }
}
