/*
 * A XAML-compiled page with no logic of its own, marked with the viewMachineProfiles feature; its
 * layout comes entirely from markup.
 */
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.ViewModels.MachineProfileFolder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MachineProfileFolder
{
    [FeatureAttribute(FeatureType.viewMachineProfiles)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MachineOverviewPage : BaseContentPage
    {
        public MachineOverviewPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
