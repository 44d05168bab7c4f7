/*
 * Defines the product property keys as shared static instances, each pairing a numeric id with a
 * name that nameof takes from the field itself, so renaming a field also changes the name the key
 * carries. The instances are created once during type initialization, in the order they are
 * written. Every id here appears only once, and IProductSet.TryGetProperty looks properties up by
 * a ushort, so a new key needs an id not yet used here and within 0 to 65535.
 */
using JetBrains.Annotations;

namespace SpreaderToolbox.ProductDatabase.CommonTypes
{
    /// <summary>
    /// Provides a set of predefined product property keys.
    /// </summary>
    /// <seealso cref="ProductPropertyKey"/>
    [PublicAPI]
    public static class ProductPropertyKeys
    {
        /// <summary>
        /// Its id 29999 sits just below the run that starts at 32000 with CALIBRATION_FACTOR.
        /// </summary>
        public static readonly ProductPropertyKey FERTILIZER_NAME = new ProductPropertyKey(29999, nameof(FERTILIZER_NAME));
        public static readonly ProductPropertyKey CALIBRATION_FACTOR = new ProductPropertyKey(32000, nameof(CALIBRATION_FACTOR));
        public static readonly ProductPropertyKey WORKING_WIDTH = new ProductPropertyKey(32001, nameof(WORKING_WIDTH));
        public static readonly ProductPropertyKey DISC_TYPE = new ProductPropertyKey(32002, nameof(DISC_TYPE));
        public static readonly ProductPropertyKey TELESCOPE_BLADE_TYPE = new ProductPropertyKey(32003, nameof(TELESCOPE_BLADE_TYPE));
        public static readonly ProductPropertyKey VANE_POSITION = new ProductPropertyKey(32005, nameof(VANE_POSITION));
        /// <summary>
        /// Disc speeds start with a normal-spreading key, then give one key per boundary mode in
        /// the order RANDSTREUEN, GRENZSTREUEN, GRABENSTREUEN at 32007 to 32009. Inner disc speeds,
        /// quantity reductions, limiter positions and telescope positions repeat that order in
        /// consecutive ids; for example, GRENZSTREUEN is second in each triple: 32008, 32011,
        /// 32015, 32019 and 32034.
        /// </summary>
        public static readonly ProductPropertyKey NORMSTREUEN_DISCSPEED = new ProductPropertyKey(32006, nameof(NORMSTREUEN_DISCSPEED));
        public static readonly ProductPropertyKey RANDSTREUEN_DISCSPEED = new ProductPropertyKey(32007, nameof(RANDSTREUEN_DISCSPEED));
        public static readonly ProductPropertyKey GRENZSTREUEN_DISCSPEED = new ProductPropertyKey(32008, nameof(GRENZSTREUEN_DISCSPEED));
        public static readonly ProductPropertyKey GRABENSTREUEN_DISCSPEED = new ProductPropertyKey(32009, nameof(GRABENSTREUEN_DISCSPEED));
        public static readonly ProductPropertyKey RANDSTREUEN_INNER_DISCSPEED = new ProductPropertyKey(32010, nameof(RANDSTREUEN_INNER_DISCSPEED));
        public static readonly ProductPropertyKey GRENZSTREUEN_INNER_DISCSPEED = new ProductPropertyKey(32011, nameof(GRENZSTREUEN_INNER_DISCSPEED));
        public static readonly ProductPropertyKey GRABENSTREUEN_INNER_DISCSPEED = new ProductPropertyKey(32012, nameof(GRABENSTREUEN_INNER_DISCSPEED));
        public static readonly ProductPropertyKey ARGUS_THROWINGANGLE_SETPOINT = new ProductPropertyKey(32013, nameof(ARGUS_THROWINGANGLE_SETPOINT));
        public static readonly ProductPropertyKey RANDSTREUEN_QUANTITY_REDUCTION = new ProductPropertyKey(32014, nameof(RANDSTREUEN_QUANTITY_REDUCTION));
        public static readonly ProductPropertyKey GRENZSTREUEN_QUANTITY_REDUCTION = new ProductPropertyKey(32015, nameof(GRENZSTREUEN_QUANTITY_REDUCTION));
        public static readonly ProductPropertyKey GRABENSTREUEN_QUANTITY_REDUCTION = new ProductPropertyKey(32016, nameof(GRABENSTREUEN_QUANTITY_REDUCTION));
        public static readonly ProductPropertyKey RANDSTREUEN_LIMITER_POSITION = new ProductPropertyKey(32018, nameof(RANDSTREUEN_LIMITER_POSITION));
        public static readonly ProductPropertyKey GRENZSTREUEN_LIMITER_POSITION = new ProductPropertyKey(32019, nameof(GRENZSTREUEN_LIMITER_POSITION));
        public static readonly ProductPropertyKey GRABENSTREUEN_LIMITER_POSITION = new ProductPropertyKey(32020, nameof(GRABENSTREUEN_LIMITER_POSITION));
        public static readonly ProductPropertyKey SONDER_STREUGUT = new ProductPropertyKey(32021, nameof(SONDER_STREUGUT));
        public static readonly ProductPropertyKey NORMSTREUEN_SWITCHOFFPOINT = new ProductPropertyKey(32022, nameof(NORMSTREUEN_SWITCHOFFPOINT));
        public static readonly ProductPropertyKey NORMSTREUEN_SWITCHONPOINT = new ProductPropertyKey(32023, nameof(NORMSTREUEN_SWITCHONPOINT));
        public static readonly ProductPropertyKey SPREADING_DROPPOINT = new ProductPropertyKey(32026, nameof(SPREADING_DROPPOINT));
        public static readonly ProductPropertyKey SPREADING_THROWINGWIDTH = new ProductPropertyKey(32029, nameof(SPREADING_THROWINGWIDTH));
        /// <summary>
        /// This limiter position key is separate from the three boundary-mode limiter keys at 32018
        /// to 32020.
        /// </summary>
        public static readonly ProductPropertyKey LIMITER_POSITION = new ProductPropertyKey(32031, nameof(LIMITER_POSITION));
        public static readonly ProductPropertyKey RANDSTREUEN_TELESCOPE_POSITION = new ProductPropertyKey(32033, nameof(RANDSTREUEN_TELESCOPE_POSITION));
        public static readonly ProductPropertyKey GRENZSTREUEN_TELESCOPE_POSITION = new ProductPropertyKey(32034, nameof(GRENZSTREUEN_TELESCOPE_POSITION));
        public static readonly ProductPropertyKey GRABENSTREUEN_TELESCOPE_POSITION = new ProductPropertyKey(32035, nameof(GRABENSTREUEN_TELESCOPE_POSITION));
        public static readonly ProductPropertyKey VERSION = new ProductPropertyKey(32048, nameof(VERSION));
        public static readonly ProductPropertyKey SPREADSETTING_ID = new ProductPropertyKey(32049, nameof(SPREADSETTING_ID));
        public static readonly ProductPropertyKey DIARYOBJECT_ID = new ProductPropertyKey(32050, nameof(DIARYOBJECT_ID));
        /// <summary>
        /// These two keys use low ids, 500 and 504, and the two keys after them return to the 32000
        /// run, so declaration order is not numeric order.
        /// </summary>
        public static readonly ProductPropertyKey MACHINENUMBER  = new ProductPropertyKey(500, nameof(MACHINENUMBER));
        public static readonly ProductPropertyKey MANUALSLIDERPOSITION_APPLICATIONRATE = new ProductPropertyKey(504, nameof(MANUALSLIDERPOSITION_APPLICATIONRATE));
        public static readonly ProductPropertyKey ARGUSXT_THROWING_ANGLE_ADJUSTMENT = new ProductPropertyKey(32037, nameof(ARGUSXT_THROWING_ANGLE_ADJUSTMENT));
        public static readonly ProductPropertyKey ARGUSXT_DISC_SPEED_ADJUSTMENT = new ProductPropertyKey(32042, nameof(ARGUSXT_DISC_SPEED_ADJUSTMENT));
    }
}
