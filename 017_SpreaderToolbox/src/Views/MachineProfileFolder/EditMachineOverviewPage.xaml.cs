/*
 * Xamarin.Forms page code-behind whose XAML is compiled at build time, marked with a Database
 * feature attribute.
 */
using SpreaderToolbox.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MachineProfileFolder;

[XamlCompilation(XamlCompilationOptions.Compile)]
[Feature(Core.Models.Features.FeatureType.Database)]
public partial class EditMachineOverviewPage : BaseContentPage
{
    public EditMachineOverviewPage()
    {
        // Loads the controls declared in this page's XAML.
        InitializeComponent();
    }
}
