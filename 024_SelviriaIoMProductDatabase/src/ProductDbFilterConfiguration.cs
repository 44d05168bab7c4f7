/*
 * Supplies a fixed filter configuration, built from two constants passed to the framework's
 * FilterConfiguration base, which ProductDbFrameworkSetup adds to the framework's filters.
 */
using Selviria.IoM.AppFramework.BLE.Filters;
using System.Runtime.CompilerServices;

// Allow joined access testing if required
[assembly: InternalsVisibleTo("IoMDataService_Tests")]

namespace Selviria.IoM.ProductDatabase
{
    public sealed class ProductDbFilterConfiguration : FilterConfiguration
    {
        public ProductDbFilterConfiguration() : base(0x4B0000, 0xFF0000) { }
    }
}
