/*
 * Xamarin.Forms page, compiled from its XAML and tagged with the manual spread disc selection
 * feature, whose constructor builds the XAML-defined layout.
 */
namespace SpreaderToolbox.Views.MachineProfileFolder {
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [SpreaderToolbox.Attributes.FeatureAttribute(SpreaderToolbox.Core.Models.Features.FeatureType.SpreadDiscSelectionManual)]
    public partial class MachineProfileSpreadDiscSelection : BaseContentPage {
        
        public MachineProfileSpreadDiscSelection() {
            // InitializeComponent is generated from the XAML file; skipping it leaves the page
            // without its declared controls.
            this.InitializeComponent();
        }
    }
}
