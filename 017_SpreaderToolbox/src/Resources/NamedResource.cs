using Xamarin.Forms;

namespace SpreaderToolbox.Resources
{
    /// <summary>
    /// The app's images, embedded under SpreaderToolbox.Resources.{folder}.{name}.png.
    /// </summary>
    public static class NamedResource
    {
        public static ImageSource Icon(string name) => FromFolder("Icons", name);

        public static ImageSource MiscIcon(string name) => FromFolder("Diverses", name);

        public static ImageSource ButtonIcon(string name) => FromFolder("ButtonIcons", name);

        private static ImageSource FromFolder(string folder, string name) =>
            ImageSource.FromResource($"SpreaderToolbox.Resources.{folder}.{name}.png", typeof(NamedResource).Assembly);
    }

    /// <summary>
    /// Names of the icons in SpreaderToolbox.Resources.Icons.
    /// </summary>
    public static class IconName
    {
        public const string ICON_AUSBRINGMENGE = "icon_ausbringmenge";
        public const string ICON_DUENGER = "icon_duenger";
        public const string ICON_EDIT = "icon_edit";
        public const string ICON_STREUER = "icon_streuer";
        public const string ICON_STREUSCHEIBE = "icon_streuscheibe";
        public const string ICON_VORGANGSNAME = "icon_vorgangsname";
        public const string WORKING_WIDTH_FEET = "working_width_feet";
        public const string WORKING_WIDTH_METERS = "working_width_meters";
    }
}
