/*
 * Holds a fixed set of named icon strings, each a single character from the Unicode Private Use
 * Area, for UI code to place in text. Such code points have no standard glyph, so each shows as an
 * icon only in a font that defines it.
 */
namespace Selviria.IoM.UIFramework
{
    /// <summary>
    /// Being static readonly rather than const, these values are read at run time, so they can't
    /// serve as switch case labels or attribute arguments, and callers see changed values without
    /// being recompiled.
    /// </summary>
    public static class Icons
    {
        /// <summary>
        /// Code points rise by one per field from U+F100, so the 47 fields cover U+F100 through
        /// U+F12E with no gaps or repeats.
        /// </summary>
        public static readonly string ADD = "\uF100";
        public static readonly string ARROW_DOWN = "\uF101";
        public static readonly string ARROW_LEFT = "\uF102";
        public static readonly string ARROW_RIGHT = "\uF103";
        public static readonly string ARROW_UP = "\uF104";
        public static readonly string BURGER = "\uF105";
        public static readonly string CHECKED = "\uF106";
        public static readonly string CLOSE = "\uF107";
        public static readonly string CONTEXT_MENU = "\uF108";
        public static readonly string EDIT = "\uF109";
        public static readonly string ERROR_TRIANGLE = "\uF10A";
        public static readonly string FILTER = "\uF10B";
        public static readonly string FOLDER = "\uF10C";
        public static readonly string FORMATTEDLIST = "\uF10D";
        public static readonly string HISTORY = "\uF10E";
        public static readonly string IMPRESSUM = "\uF10F";
        public static readonly string INFO = "\uF110";
        public static readonly string LOADING = "\uF111";
        public static readonly string LOCKED = "\uF112";
        public static readonly string LOGOUT = "\uF113";
        public static readonly string NEW_WINDOW = "\uF114";
        public static readonly string PDF = "\uF115";
        public static readonly string RELOAD = "\uF116";
        public static readonly string SEARCH = "\uF117";
        public static readonly string SETTINGS = "\uF118";
        public static readonly string SHARE = "\uF119";
        public static readonly string SORT = "\uF11A";
        public static readonly string SORTED_DOWN = "\uF11B";
        public static readonly string SORTED_UP = "\uF11C";
        public static readonly string SPINNER = "\uF11D";
        public static readonly string SUCCESS = "\uF11E";
        public static readonly string SUPPORT = "\uF11F";
        public static readonly string TOGGLE_LISTVIEW = "\uF120";
        public static readonly string TRASH = "\uF121";
        public static readonly string UNDEFINED = "\uF122";
        public static readonly string UNLOCK = "\uF123";
        public static readonly string UPDATE = "\uF124";
        public static readonly string UPDATE_ERROR = "\uF125";
        public static readonly string USER = "\uF126";
        public static readonly string VISIBILITY = "\uF127";
        public static readonly string VISIBILITY_OFF = "\uF128";
        /// <summary>
        /// From here the names leave alphabetical order while the numbering carries on, so a
        /// field's position, not its name, tells its code point.
        /// </summary>
        public static readonly string BLUETOOTH = "\uF129";
        public static readonly string FAVORITS = "\uF12A";
        public static readonly string RADIO_DESELECTED = "\uF12B";
        public static readonly string RADIO_SELECTED = "\uF12C";
        public static readonly string SELECT_CHECKED = "\uF12D";
        public static readonly string SELECT_UNCHECKED = "\uF12E";
    }
}
