using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;

namespace SpreaderToolbox.DependencyServices.ModelServiceInterfaces
{
    /// <summary>
    /// Interface for slider position factor service.
    /// </summary>
    public interface ISliderPositionFactorService
    {
        /// <summary>
        /// Gets all slider position factors.
        /// </summary>
        /// <param name="filter">Slider position filter</param>
        /// <returns>All slider position factors matching the defined criteria.</returns>
        Task<IEnumerable<SliderPositionFactor>> GetSliderPositionFactors(
            Expression<Func<SliderPositionFactor, bool>> filter = null);
    }
}
