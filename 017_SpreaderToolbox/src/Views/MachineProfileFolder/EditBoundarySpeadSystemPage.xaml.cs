/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled from XAML at build time.
 */
using Xamarin.Forms.Xaml;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using Xamarin.Forms;

namespace SpreaderToolbox.Views.MachineProfileFolder;

[XamlCompilation(XamlCompilationOptions.Compile)]
[Feature(FeatureType.Required)]
public partial class EditBoundarySpreadSystemPage : BaseContentPage
{
    public EditBoundarySpreadSystemPage()
    {
        // Builds the XAML-defined layout; named elements stay null until this runs.
        InitializeComponent();
    }
}
