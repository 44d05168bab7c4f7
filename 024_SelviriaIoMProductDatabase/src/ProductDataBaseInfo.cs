/*
 * Collects the ProductDataBase objects that GetProductDataBaseInfoAsync reads from the device.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

// Allow joined access testing if required
[assembly: InternalsVisibleTo("IoMDataService_Tests")]

namespace Selviria.IoM.ProductDatabase
{
    public class ProductDataBaseInfo
    {
        private List<ProductDataBase> productDataBases = new List<ProductDataBase>();

        public int ProductDataBaseCount => this.productDataBases.Count;

        public List<ProductDataBase> ProductDataBases
        {
            get => productDataBases;
        }

        /// <summary>
        /// Appends in call order with no duplicate check, so the list keeps the order in which the
        /// databases were read.
        /// </summary>
        public void InsertProductDataBase(ProductDataBase productDataBase)
        {
            productDataBases.Add(productDataBase);
        }
    }
}
