using System;
using System.Collections.Concurrent;

namespace Zenvabex.SAK
{
    /// <summary>
    /// Keeps the registered vendor algorithms. The algorithm is looked up when a key is calculated;
    /// a vendor with none refuses to make a key, so the security access fails instead of sending a
    /// made-up key.
    /// </summary>
    public class SeedAndKeyManager : ISeedAndKeyManager
    {
        private readonly ConcurrentDictionary<string, Func<byte[], int, byte[]>> calculations = new ConcurrentDictionary<string, Func<byte[], int, byte[]>>(StringComparer.OrdinalIgnoreCase);

        public SeedAndKey GetSeedAndKeyCalculation(string vendor)
        {
            return new SeedAndKey(vendor, (seed, secLevel) => calculations.TryGetValue(vendor ?? string.Empty, out var calculation)
                ? calculation(seed, secLevel)
                : throw new NotSupportedException("No seed and key algorithm registered for vendor " + vendor));
        }

        public void Register(string vendor, Func<byte[], int, byte[]> calculation)
        {
            calculations[vendor] = calculation;
        }
    }
}
