using System;

namespace Zenvabex.SAK
{
    /// <summary>
    /// Hands out the seed and key calculation of a vendor (e.g. "Selviria", "Jalnonix").
    /// </summary>
    public interface ISeedAndKeyManager
    {
        SeedAndKey GetSeedAndKeyCalculation(string vendor);

        /// <summary>
        /// Sets the algorithm (seed, security level) => key of a vendor.
        /// </summary>
        void Register(string vendor, Func<byte[], int, byte[]> calculation);
    }
}
