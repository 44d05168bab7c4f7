/*
 * Holds one product property: a 16-bit key and its raw value bytes, with a flag telling whether
 * the key was ever assigned.
 */
using System;
using System.Runtime.CompilerServices;

// Allow joined access testing if required
[assembly: InternalsVisibleTo("IoMDataService_Tests")]

namespace Selviria.IoM.ProductDatabase
{
    public class ProductProperty
    {
        /// <summary>
        /// 0xFFFF with KeySet false means an empty slot. ReadAllProductValues fills slots in order
        /// by looking for the first one with KeySet false.
        /// </summary>
        private ushort key = 0xFFFF;
        private bool keySet;
        /// <summary>
        /// Starts as an empty array rather than null, so Value.Length is usable before a value
        /// arrives.
        /// </summary>
        private byte[] value = Array.Empty<byte>();

        public ushort Key
        {
            get => this.key;
            set
            {
                this.key = value;
                this.keySet = true;
            }
        }

        public bool KeySet => this.keySet;

        public byte[] Value
        {
            get => this.value;
            set => this.value = value;
        }
    }
}
