using Zenvabex.Can.Filters;

namespace Selviria.IoM.AppFramework.Telemetry.Core
{
    public static class FilterConfigurationExtensions
    {
        /// <summary>
        /// True when the identifier agrees with the filter's value in every bit the mask selects.
        /// </summary>
        public static bool Matches(this IFilterConfiguration filter, uint identifier)
        {
            return (identifier & filter.Mask) == (filter.Value & filter.Mask);
        }
    }
}
