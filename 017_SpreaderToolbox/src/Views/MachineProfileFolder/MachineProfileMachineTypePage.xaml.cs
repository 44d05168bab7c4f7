/*
 * Code-behind for a XAML page whose markup is compiled ahead of time and tagged with the
 * machine-profile feature.
 */
namespace SpreaderToolbox.Views.MachineProfileFolder
{
    using SpreaderToolbox.Attributes;
    using SpreaderToolbox.Core.Models.Features;
    using SpreaderToolbox.ViewModels.MachineProfileFolder;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.MachineProfile)]
    public partial class MachineProfileMachineTypePage
    {
        public MachineProfileMachineTypePage()
        {
            // Builds the controls declared in the page's XAML; they stay null until this runs.
            this.InitializeComponent();
        }
    }
}
