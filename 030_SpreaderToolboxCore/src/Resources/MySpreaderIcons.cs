/*
 * Holds the name NAME and a set of named one-character strings, each a different code point. NAME
 * is a const, so it can appear in attribute arguments and switch cases and is copied into callers
 * at compile time, while each other entry is a static readonly field read at run time. Every field
 * holds a distinct value; a new entry must not reuse one already listed anywhere in the class,
 * because the declaration order does not follow the values.
 */
namespace SpreaderToolbox.Core.Resources
{
    public static class MySpreaderIcons
    {
        public const string NAME = "myspreader_iconfont";
        /// <summary>
        /// From here through WURFWINKEL the values rise by one per line, thirty entries in unbroken
        /// sequence.
        /// </summary>
        public static readonly string ON_POINT = "\uf123";
        public static readonly string POWERTAKE_OFF_SHAFT = "\uf124";
        public static readonly string QR = "\uf125";
        public static readonly string SCHIEBER = "\uf126";
        public static readonly string SCHUETTDICHTE = "\uf127";
        public static readonly string SEARCH = "\uf128";
        public static readonly string SETTINGS = "\uf129";
        public static readonly string SHARE = "\uf12a";
        public static readonly string SHOVEL_POSITION = "\uf12b";
        public static readonly string SPEED = "\uf12c";
        public static readonly string SPREAD_DISC = "\uf12d";
        public static readonly string SPREAD_DISC_SPEED = "\uf12e";
        public static readonly string SPREAD_HISTORY = "\uf12f";
        public static readonly string SPREAD_RATE = "\uf130";
        public static readonly string SPREAD_RATE_US = "\uf131";
        public static readonly string SPREADER = "\uf132";
        public static readonly string SPREADTABLE = "\uf133";
        public static readonly string SUPPORT = "\uf134";
        public static readonly string TELESCOPIC_SHOVEL = "\uf135";
        public static readonly string TELESCOPIC_SHOVEL_POSITION = "\uf136";
        public static readonly string TERMINAL = "\uf137";
        public static readonly string TRAININGCENTER = "\uf138";
        public static readonly string TRASH = "\uf139";
        public static readonly string TRENCH_SPREAD = "\uf13a";
        public static readonly string USER = "\uf13b";
        public static readonly string WEIGHT_BUCKET = "\uf13c";
        public static readonly string WIDENING_PARAMETERS = "\uf13d";
        public static readonly string WORKING_WIDTH_M = "\uf13e";
        public static readonly string WORKING_WIDTH_M_FT = "\uf13f";
        public static readonly string WURFWINKEL = "\uf140";
        /// <summary>
        /// From here on the values skip some code points and are not kept in numeric order, so
        /// search the whole class by value before treating a gap as free.
        /// </summary>
        public static readonly string EQUIPMENT = "\uf142";
        public static readonly string OPTIMIZE = "\uf146";
        public static readonly string SPREADSETTINGS = "\uf147";
        public static readonly string ABDREHPROBE = "\uf148";
        public static readonly string APPLANGUAGE = "\uf149";
        /// <summary>
        /// ARGUSXT breaks the order of its neighbours: its value is higher than COUNTER's, not
        /// between APPLANGUAGE and AVERAGE as its position suggests.
        /// </summary>
        public static readonly string ARGUSXT = "\uf170";
        public static readonly string AVERAGE = "\uf14b";
        public static readonly string BLUETOOTH = "\uf14c";
        public static readonly string BORDER_SPREAD = "\uf14d";
        public static readonly string BUCKETVOLUME = "\uf14e";
        public static readonly string CALIBRATION = "\uf14f";
        public static readonly string EASYCHECK = "\uf150";
        public static readonly string EASYMIX = "\uf151";
        public static readonly string EDGE_SPREAD = "\uf152";
        public static readonly string EDIT = "\uf153";
        public static readonly string EINLEITSYSTEM = "\uf154";
        public static readonly string FAVORITS = "\uf155";
        public static readonly string FAVORITS_FILLED = "\uf156";
        public static readonly string FERTILIZER = "\uf157";
        public static readonly string FINGERPRINT = "\uf158";
        public static readonly string FOLDER = "\uf159";
        public static readonly string HISTORY = "\uf15A";
        public static readonly string KALIBRIERFAKTOR = "\uf15c";
        public static readonly string LICENSE = "\uf15d";
        public static readonly string LIMITER = "\uf15e";
        public static readonly string LIMITER_HOCH = "\uf15f";
        public static readonly string LIMITER_RUNTER = "\uf160";
        public static readonly string LIMITER_X_POS = "\uf161";
        public static readonly string LIMITER_Y_POS = "\uf162";
        public static readonly string LOGIN = "\uf163";
        public static readonly string MENGENREDUZIERUNG = "\uf164";
        public static readonly string MOBILE_CHECK = "\uf165";
        public static readonly string MORE = "\uf166";
        public static readonly string MOUNTING_HEIGHT_A = "\uf167";
        public static readonly string MOUNTING_HEIGHT_AB = "\uf168";
        public static readonly string MOUNTING_HEIGHT_B = "\uf169";
        public static readonly string NOTES = "\uf16a";
        public static readonly string OFF_POINT = "\uf16b";
        public static readonly string INFO = "\uf16c";
        public static readonly string LOGOUT = "\uf16d";
        public static readonly string NEW = "\uf16E";
        public static readonly string COUNTER = "\uf171";
        public static readonly string XT = "\uF14A";
        public static readonly string TOLERANCE_RANGE = "\uF177";
        public static readonly string DINSTANCE_REFERENCE = "\uF172";
        public static readonly string ANOMALY = "\uF178";
    }
}
