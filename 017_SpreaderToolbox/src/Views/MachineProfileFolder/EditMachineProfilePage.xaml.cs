/*
 * Code-behind for a XAML page, compiled ahead of time, that is tagged with the
 * machine-profile-database feature.
 */
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MachineProfileFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.UseMachineProfileDatabase)]
    public partial class EditMachineProfilePage : BaseContentPage
    {
        public EditMachineProfilePage()
        {
            // Builds the XAML-defined controls, so it must run before any of them are used.
            InitializeComponent();
        }
    }
}
