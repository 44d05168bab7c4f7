/*
 * Gives named access to SVG images and to the text of embedded resources. Each image property is
 * expression-bodied, so every read calls SvgImageSource.Create again instead of returning a cached
 * object; the paths are passed as dot-separated names of the form Folder.file.svg.
 */
namespace SpreaderToolbox.Core.Resources
{
    using Selviria.IoM.UIFramework.Svg;
    using System;
    using System.IO;
    using System.Reflection;
    using Xamarin.Forms;

    public static class ResourceLoader
    {
        public static ImageSource DataSheetIllustration => SvgImageSource.Create("Illustrations.datasheet_illustration.svg", null, null);

        public static ImageSource ErrorState => SvgImageSource.Create("States.state_error.svg", null, null);

        public static ImageSource SuccessState => SvgImageSource.Create("States.state_success.svg", null, null);

        public static ImageSource UnclearState => SvgImageSource.Create("States.state_unclear.svg", null, null);

        public static ImageSource MySelviriaLogo => SvgImageSource.Create("Illustrations.logo_my_selviria.svg", null, null);

        public static ImageSource Splash => SvgImageSource.Create("Illustrations.splash.svg", null, null);

        public static ImageSource SpreaderIllustration => SvgImageSource.Create("Illustrations.spreader_illustration.svg", null, null);

        public static ImageSource ScanErrorEasycheck => SvgImageSource.Create("States.scan_error.svg", null, null);

        public static ImageSource PowerTakeShaftIcon => SvgImageSource.Create("Icons.icon_powertake_off_shaft.svg", null, null);

        public static ImageSource LoginIcon => SvgImageSource.Create("Icons.ic_myspreader_login.svg", null, null);

        public static ImageSource LogoutIcon => SvgImageSource.Create("Icons.ic_myspreader_logout.svg", null, null);

        public static ImageSource FeatureDatasheetQrIllustration => SvgImageSource.Create("Illustrations.datasheet_qr_illustation.svg", null, null);

        public static ImageSource FeatureDatasheetCalibrationAidIllustration => SvgImageSource.Create("Illustrations.datasheet_calibrationaid_illustration.svg", null, null);

        /// <summary>
        /// The quality text is spliced into the file name, so quality "low" asks for
        /// Icons.ic_system_bluetooth_low.svg; unlike the properties, this one passes a size.
        /// </summary>
        public static ImageSource BluetoothIcon(string quality, Size size)
        {
            return SvgImageSource.Create($"Icons.ic_system_bluetooth_{quality}.svg", size, null);
        }

        /// <summary>
        /// Returns the whole resource as text, or an empty string when the assembly has no resource
        /// named exactly path. Without an assembly argument it reads from the assembly of the
        /// method that called this one, not from this library; stream and reader are disposed when
        /// the method returns.
        /// </summary>
        public static string ReadEmbeddedResource(string path, Assembly? assembly = null)
        {
            assembly ??= Assembly.GetCallingAssembly();
            using var resource = assembly.GetManifestResourceStream(path);
            if (resource is null)
                return String.Empty;
            using var reader = new StreamReader(resource);
            return reader.ReadToEnd();
        }
    }
}
