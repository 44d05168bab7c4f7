/*
 * Describes one product database: a number given at construction, an optional identifier and its
 * products. GetActiveProductId scans those products for the one reporting state 0x00.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

// Allow joined access testing if required
[assembly: InternalsVisibleTo("IoMDataService_Tests")]

namespace Selviria.IoM.ProductDatabase
{
    public class ProductDataBase
    {
        private byte dataBaseNumber;
        private bool dataBaseIdSet = false;
        /// <summary>
        /// uint.MaxValue with DataBaseIdSet false until the DataBaseId setter runs.
        /// </summary>
        private uint dataBaseId = uint.MaxValue;
        private List<Product> products = new List<Product>();

        public ProductDataBase(byte dataBaseNumber)
        {
            this.dataBaseNumber = dataBaseNumber;
        }

        public byte DataBaseNumber
        {
            get => this.dataBaseNumber;
            set => dataBaseNumber = value;
        }

        public uint DataBaseId
        {
            get => this.dataBaseId;
            set
            {
                dataBaseId = value;
                dataBaseIdSet = true;
            }
        }

        public bool DataBaseIdSet => this.dataBaseIdSet;

        public List<Product> Products
        {
            get => this.products;
            set => products = value;
        }

        /// <summary>
        /// Walks every product and keeps overwriting the result, so the last product with Active
        /// 0x00 wins. For example, products (id 3, Active 0x00) and (id 5, Active 0x00) give 5, and
        /// a list with no 0x00 state, or an empty list, gives 0xFF.
        /// </summary>
        public byte GetActiveProductId()
        {
            byte activeProductId = 0xFF;

            foreach (Product product in this.products)
            {
                if (product.Active == 0x00)
                {
                    activeProductId = product.ProduktId;
                }
            }

            return activeProductId;
        }
    }
}
