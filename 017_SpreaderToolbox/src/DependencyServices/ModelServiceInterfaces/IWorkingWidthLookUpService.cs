/*
 * Exposes one asynchronous query for WorkingWidthLookupObject entries. The filter is an expression
 * tree rather than a delegate, so an implementation can translate it instead of only invoking it.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.System;

namespace SpreaderToolbox.DependencyServices.ModelServiceInterfaces
{
    public interface IWorkingWidthLookUpService
    {
        Task<
            IEnumerable<WorkingWidthLookupObject>
        > GetWorkingWidthLookUpObjects(
            Expression<
                Func<WorkingWidthLookupObject, bool>
            > filter = null
        );
    }
}
