/*
 * Adds product database support to the BLE framework setup. The constructor takes over the given
 * setup's FilterConfiguration. SetupProductDbSupport then registers ProductDbService as the
 * IProductDbService singleton and adds the product database filter. It returns this so calls can
 * be chained.
 */
using Selviria.IoM.AppFramework.BLE.Setup;
using System.Runtime.CompilerServices;

// Allow joined access testing if required
[assembly: InternalsVisibleTo("IoMDataService_Tests")]
// Allow interal access for framework
[assembly: InternalsVisibleTo("Selviria.IoM.AppFramework")]

namespace Selviria.IoM.ProductDatabase.Setup
{
    public class ProductDbFrameworkSetup : BleFrameworkSetup
    {
        /// <summary>Constructor</summary>
        internal ProductDbFrameworkSetup(BleFrameworkSetup setup) : base(setup)
        {
            // Taken from the incoming setup, so the filter added in SetupProductDbSupport goes
            // into that configuration.
            FilterConfiguration = setup.FilterConfiguration;
        }

        internal ProductDbFrameworkSetup SetupProductDbSupport()
        {
            // As a singleton, the service's one receiver and sender are shared by every operation
            // that goes through it.
            RegisterSingleton<IProductDbService, ProductDbService>();

            FilterConfiguration.Add(new ProductDbFilterConfiguration());

            return this;
        }
    }
}
