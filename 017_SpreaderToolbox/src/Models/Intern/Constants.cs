/*
 * Holds app-wide constants: sync intervals, key type strings, navigation parameter names, page
 * names, preference keys, a feedback route and five fixed rectangles in integer coordinates.
 */
namespace SpreaderToolbox.Models.Intern
{
    public class Constants
    {
        /// <summary>
        /// The unit is not stated here, and both values are plain integers.
        /// </summary>
        public const int FILESYNCTIME = 5;
        public const int DIARYSYNCTIME = 2;

        /// <summary>
        /// These are plain string values; anything compared against them must match exactly,
        /// including case.
        /// </summary>
        public const string KEYTYPE_DATASHEET = "duengerempfehlung";
        public const string KEYTYPE_CONFIGURATION = "konfiguration";
        public const string KEYTYPE_UNDEFINED = "undefiniert";

        public const string NAVPARAM_DIARY_EXISTING = "existing_diary";

        public const string NAVPARAM_EASYMIX_EDITING = "edit_mode";
        public const string NAVPARAM_EASYMIX_EDITING_OVERVIEW = "edit_mode_overview";
        public const string NAVPARAM_EASYMIX = "easymix";
        public const string NAVPARAM_EASYMIXOVERVIEW = "only_easymix";

        public const string NAVPARAM_MATERIALANDCONFIGVIEW = "config_page";

        public const string MATERIAL_OVERVIEW_PAGE = "MaterialOverviewPage";
        public const string DIARY_PAGE = "DiaryPage";
        public const string EASY_MIX_OVERVIEW_PAGE = "EasyMixOverviewPage";

        // Prefs
        public const string PREF_KEYS_DONT_SHOW_AGAIN_CALIBRATION_AID_INFO_DIALOG =
            "PREF_KEYS_DONT_SHOW_AGAIN_CALIBRATION_AID_INFO_DIALOG";

        /// <summary>
        /// Each preference key is identical to its own constant name.
        /// </summary>
        public const string PREF_KEYS_DEFAULT_CALIBRATION_AID_BUCKET_VOLUME_VALUE =
            "PREF_KEYS_DEFAULT_CALIBRATION_AID_BUCKET_VOLUME_VALUE";

        // EasyCheck Feedback
        public const string PREF_KEYS_DONT_SEND_FEEDBACK = "PREF_KEYS_DONT_SEND_FEEDBACK";
        /// <summary>
        /// A relative route, so some base address has to be prepended before it is used.
        /// </summary>
        public const string EASYCHECK_FEEDBACK_ROUTE = "toolbox/api/easycheck/feedback";
        
        /// <summary>
        /// In these rectangles the "upper" corners have the larger y, for example 690 against 640.
        /// The objects are static readonly, but their points have public setters, so any change to
        /// them affects every user.
        /// </summary>
        public static readonly PRectangle UpperLeftRectangle = new PRectangle()
        {
            lL = new PCoordinate(110, 640),
            lR = new PCoordinate(160, 640),
            uL = new PCoordinate(110, 690),
            uR = new PCoordinate(160, 690)
        };

        /// <summary>
        /// The four corner squares are 50 by 50 each. They sit at x 110 to 160 or 1120 to 1170, and
        /// at y 30 to 80 or 640 to 690.
        /// </summary>
        public static readonly PRectangle UpperRightRectangle = new PRectangle()
        {
            lL = new PCoordinate(1120, 640),
            lR = new PCoordinate(1170, 640),
            uL = new PCoordinate(1120, 690),
            uR = new PCoordinate(1170, 690)
        };

        public static readonly PRectangle LowerLeftRectangle = new PRectangle()
        {
            lL = new PCoordinate(110, 30),
            lR = new PCoordinate(160, 30),
            uL = new PCoordinate(110, 80),
            uR = new PCoordinate(160, 80)
        };

        public static readonly PRectangle LowerRightRectangle = new PRectangle()
        {
            lL = new PCoordinate(1120, 30),
            lR = new PCoordinate(1170, 30),
            uL = new PCoordinate(1120, 80),
            uR = new PCoordinate(1170, 80)
        };

        /// <summary>
        /// Spans 720 by 520. It leaves a gap of 120 to the left and right squares and a gap of 20
        /// to both rows of squares.
        /// </summary>
        public static readonly PRectangle InnerRectangle = new PRectangle()
        {
            lL = new PCoordinate(280, 100),
            lR = new PCoordinate(1000, 100),
            uL = new PCoordinate(280, 620),
            uR = new PCoordinate(1000, 620)
        };
    }
}
