/*
 * Immutable pair of a J1939 name and a one-byte address, both fixed by the constructor and exposed
 * read-only.
 */
using DalroDex;

namespace Selviria.IoM.AppFramework.BLE.Configuration
{
    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public class J1939ClientConfiguration : IJ1939ClientConfiguration
    {
        /// <inheritdoc/>
        public J1939Name Name { get; }

        /// <inheritdoc/>
        public byte Address { get; }

        public J1939ClientConfiguration(J1939Name name, byte address)
        {
            Name = name;
            Address = address;
        }
    }
}
