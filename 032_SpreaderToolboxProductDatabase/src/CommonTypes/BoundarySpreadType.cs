using JetBrains.Annotations;

namespace SpreaderToolbox.ProductDatabase.CommonTypes
{
    /// <summary>
    /// Provides a set of predefined boundary type spreading options.
    /// </summary>
    [PublicAPI]
    public static class BoundarySpreadType
    {
        /// <summary>
        /// Values are lowercase German mode names; compare them exactly as stored, since these are
        /// plain string constants.
        /// </summary>
        public const string RANDSTREUEN = "randstreuen"; // edge-spreading
        public const string GRENZSTREUEN = "grenzstreuen"; // border-spreading
        /// <summary>
        /// Unlike the other two, this value combines border and ditch spreading in one name.
        /// </summary>
        public const string GRENZGRABENSTREUEN = "grenzgrabenstreuen";
    }
}
