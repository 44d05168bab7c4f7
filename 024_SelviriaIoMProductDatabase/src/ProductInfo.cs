/*
 * Pairs a database number with a list of products, both settable by callers.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

// Allow joined access testing if required
[assembly: InternalsVisibleTo("IoMDataService_Tests")]

namespace Selviria.IoM.ProductDatabase
{
    public class ProductInfo
    {
        /// <summary>
        /// 0xFF until a caller assigns a number.
        /// </summary>
        private byte dataBaseNumber = 0xFF;
        private List<Product> products = new List<Product>();

        public byte DataBaseNumber
        {
            get => this.dataBaseNumber;
            set => dataBaseNumber = value;
        }

        public List<Product> Products
        {
            get => this.products;
            set => products = value;
        }
    }
}
