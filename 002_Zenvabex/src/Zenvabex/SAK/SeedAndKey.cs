using System;

namespace Zenvabex.SAK
{
    /// <summary>
    /// The seed and key algorithm of one ECU vendor: turns the seed an ECU grants for a security
    /// level into the key it expects. The vendors' algorithms are not part of this library; they are
    /// handed in with <see cref="ISeedAndKeyManager.Register"/>.
    /// </summary>
    public class SeedAndKey
    {
        private readonly Func<byte[], int, byte[]> calculation;

        public SeedAndKey(string vendor, Func<byte[], int, byte[]> calculation)
        {
            Vendor = vendor;
            this.calculation = calculation;
        }

        public string Vendor { get; }

        public virtual byte[] CalculateKey(int seedLength, byte[] seed, int secLevel)
        {
            byte[] usedSeed = new byte[seedLength];
            Array.Copy(seed, usedSeed, seedLength);
            return calculation(usedSeed, secLevel);
        }
    }
}
