/*
 * Defines the disc type names as string constants, the values used with the DISC_TYPE property
 * key.
 */
using JetBrains.Annotations;

namespace SpreaderToolbox.ProductDatabase.CommonTypes
{
    /// <summary>
    /// Provides a set of predefined disc types.
    /// </summary>
    /// <seealso cref="ProductPropertyKeys.DISC_TYPE"/>
    [PublicAPI]
    public static class DiscType
    {
        public const string AUTOTS1 = "AutoTS 1";
        public const string AUTOTS2 = "AutoTS 2";
        public const string AUTOTS3 = "AutoTS 3";
        public const string AUTOTS10 = "AutoTS 10";
        public const string AUTOTS20 = "AutoTS 20";
        /// <summary>
        /// This string differs from AUTOTS20, so an exact string comparison matches only one of the
        /// two.
        /// </summary>
        public const string AUTOTS20_ALTERNATE = "Auto TS202";
        public const string AUTOTS30 = "AutoTS 30";
        public const string VSET1 = "V-Set 1";
        public const string VSET2 = "V-Set 2";
        public const string VSET3 = "V-Set 3";
    }
}
