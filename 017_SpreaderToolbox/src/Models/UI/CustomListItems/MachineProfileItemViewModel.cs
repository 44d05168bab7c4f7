/*
 * Presents a MachineProfile as display strings and images for a list row. The full constructor
 * marks the machine as available and picks the width icon from the profile's unitType. The
 * parameterless constructor builds an empty placeholder with no profile; there, imageEmptySource
 * supplies a grey image and the pencil is hidden. Most members are recomputed on each read from
 * profile, using null-conditional access. smallVersion switches how notes are shown, how texts are
 * shortened and whether config is built.
 */
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Resx;
using static SpreaderToolbox.Services.System.ImageFactory;
using Prism.Mvvm;
using SpreaderToolbox.Resources;
using Unit_Conversion.Enums;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI.CustomListItems
{
    public class MachineProfileItemViewModel : BindableBase
    {
        private readonly bool smallVersion;
        private readonly IImageFactory imageFactory;

        /// <summary>
        /// Confidential profiles get a fixed prototype image; otherwise the image factory resolves
        /// one by machine type, and a null factory yields null.
        /// </summary>
        public ImageSource imageSource =>
            profile?.confidential != null && profile.confidential == true
                ? ImageSource.FromResource("SpreaderToolbox.Resources.Streuer.zats_small_proto.png")
                : imageFactory?.GetImageSource(profile?.spreader?.machineType, ImageSize.IMGNORMAL);
        public ImageSource imageEmptySource => machineAvailable ? null : ImageSource.FromResource("SpreaderToolbox.Resources.Streuer.zats_small_grau.png"); 
        /// <summary>
        /// Falls back from the spreader's name to its machine type, then to an empty string.
        /// </summary>
        public string machineName => profile?.spreader?.name ?? profile?.spreader?.machineType ?? string.Empty; 
        public ImageSource iconDisc => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_streuscheibe.png");
        /// <summary>
        /// Uses each disc's publicName, else its name, joined with ", "; for example, discs A and B
        /// give "A, B".
        /// </summary>
        public string discs =>
            profile?.spreader?.discs != null && profile.spreader.discs.Any()
                ? string.Join(", ", profile.spreader.discs.Select(x => x?.publicName ?? x?.name))
                : "";
        public ImageSource iconNote => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_vorgangsname.png");
        /// <summary>
        /// When UseMaxWorkingWidth is true, the maximum-coverage text and ", " come first; for
        /// example, widths 24 and 27 with the flag set give "&lt;text&gt;, 24, 27".
        /// </summary>
        public string workingWidth =>
            $"{(profile?.UseMaxWorkingWidth == true?$"{AppResources.MaximumAreaCoverage}, ":"")}" + (profile?.workingWidths != null && profile.workingWidths.Any()
                ? string.Join(", ", profile.workingWidths)
                : string.Empty);
        public ImageSource iconSetting => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_konfiguration.png");
        public string config => GetConfig();

        private ImageSource iconWidth;
        public ImageSource IconWidth
        {
            get => iconWidth; 
            set => SetProperty(ref iconWidth, value);
        }
        public MachineProfile profile { get; }
        public bool machineAvailable { get; }

        /// <summary>
        /// The small version shows " - " for a null description; the full version passes null
        /// through.
        /// </summary>
        public string note =>
            smallVersion ? (profile?.description != null ? profile?.description : " - ") : profile?.description;

        public string id => profile?.id;
        /// <summary>
        /// Small version: at most 20 characters, with "..." added only when the text is longer (25
        /// characters give the first 20 plus "..."). Full version: the first up to 20 characters
        /// always followed by "...".
        /// </summary>
        public string discText => smallVersion ? discs.Substring(0, discs.Length > 20 ? 20 : discs.Length) + (discs.Length > 20 ? "..." : "") : discs.Substring(0, System.Math.Min(20, discs.Length)) + "...";
        /// <summary>
        /// Same shortening rules as discText, applied to workingWidth.
        /// </summary>
        public string workingWidthText => smallVersion ? workingWidth.Substring(0, workingWidth.Length > 20 ? 20 : workingWidth.Length) + (workingWidth.Length > 20 ? "..." : "") : workingWidth.Substring(0, System.Math.Min(20, workingWidth.Length)) + "...";
        public ImageSource PencilSource => NamedResource.ButtonIcon(IconName.ICON_EDIT);
        public bool IsPencilVisible => this.machineAvailable;

        public MachineProfileItemViewModel(MachineProfile machineProfile, bool smallVersion, IImageFactory imageFactory)
        {
            this.imageFactory = imageFactory;
            this.smallVersion = smallVersion;
            profile = machineProfile;
            machineAvailable = true;
            // Compares case-insensitively against "Metric"; any other unitType, including null,
            // gets the feet icon.
            IconWidth = string.Equals(machineProfile.unitType, MeasurementSystem.Metric.ToString(), System.StringComparison.OrdinalIgnoreCase) ? ImageSource.FromResource("SpreaderToolbox.Resources.Icons.working_width_meters.png") : ImageSource.FromResource("SpreaderToolbox.Resources.Icons.working_width_feet.png");
        }
        /// <summary>
        /// Placeholder: profile and imageFactory stay null and smallVersion is false.
        /// </summary>
        public MachineProfileItemViewModel()
        {
            machineAvailable = false;
        }

        private string GetConfig()
        {
            var result = string.Empty;
            // The small version always returns an empty string.
            if (!smallVersion && profile?.spreader?.configuration != null)
            {
                // Reflects over the configuration's public properties and keeps those whose value
                // is true, each name preceded by "; "; for example, X true and Y false give "; X".
                result = profile?.spreader?.configuration?.GetType()
                    .GetProperties()
                    .Where(propertyInfo => (bool?) propertyInfo.GetValue(profile.spreader.configuration) == true)
                    .Aggregate(string.Empty, (current, propertyInfo) => (current + "; " + propertyInfo.Name));
            }
            // The null-conditional chain can yield null, which becomes an empty string.
            return result ?? string.Empty;
        }
    }
}
