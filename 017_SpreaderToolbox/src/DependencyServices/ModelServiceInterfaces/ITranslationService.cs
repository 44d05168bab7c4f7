/*
 * Exposes one asynchronous query for Translation records, optionally narrowed by an expression
 * filter that defaults to null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.System;

namespace SpreaderToolbox.DependencyServices.ModelServiceInterfaces
{
    public interface ITranslationService
    {
        Task<IEnumerable<Translation>> GetTranslations(
            Expression<Func<Translation, bool>> filter = null
        );
    }
}
