/*
 * Holds one product as read from the device: its internal number, a state byte and a list of
 * key/value properties. ReadAllProductValues creates and fills it, and ProductDataBase reads the
 * state to find the active product.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

// Allow joined access testing if required
[assembly: InternalsVisibleTo("IoMDataService_Tests")]

namespace Selviria.IoM.ProductDatabase
{
    public class Product
    {
        private byte produktId;
        /// <summary>
        /// Becomes true only through SetProductState, so callers can tell a reported state from the
        /// 0xFF default.
        /// </summary>
        private bool productStateSet;

        /// <summary>
        /// 0xFF until SetProductState runs; GetActiveProductId in ProductDataBase treats only 0x00
        /// as active.
        /// </summary>
        private byte activeFlag = 0xFF;
        private List<ProductProperty> properties = new List<ProductProperty>();

        /// <summary>Constructor</summary>
        /// <param name="produktId">Product internal number</param>
        public Product(byte produktId)
        {
            this.produktId = produktId;
        }

        public byte ProduktId
        {
            get => this.produktId;
            set => produktId = value;
        }

        public short PropertyCount => (short)this.properties.Count;

        public byte Active => this.activeFlag;

        public List<ProductProperty> Properties
        {
            get => this.properties;
            set => properties = value;
        }

        /// <summary>
        /// Stores the raw state byte and marks it as set. ReadAllProductValues calls it with byte 4
        /// of the product info response.
        /// </summary>
        public void SetProductState(byte state)
        {
            this.activeFlag = state;
            this.productStateSet = true;
        }

        public bool ProductStateSet => this.productStateSet;
    }
}
