/*
 * Code-behind for a XAML page tagged with the Profiles feature; its XAML is compiled at build time
 * and loaded when the page is constructed.
 */
using System.Diagnostics.Contracts;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.ViewModels.MachineProfileFolder;
using Xamarin.Essentials;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MachineProfileFolder
{
    [Feature(FeatureType.Profiles)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MachineProfileWorkingWidthPage
    {
        public MachineProfileWorkingWidthPage()
        {
            // Builds the controls declared in the XAML, so it must run before any code uses them.
            InitializeComponent();
        }
    }
}
