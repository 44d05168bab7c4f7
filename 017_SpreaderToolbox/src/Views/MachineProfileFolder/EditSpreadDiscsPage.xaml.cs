/*
 * Code-behind for a content page whose layout comes from XAML compiled at build time, marked with
 * the machine-profile feature attribute.
 */
using Selviria.IoM.UIFramework;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MachineProfileFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.MachineProfile)]
    public partial class EditSpreadDiscsPage : BaseContentPage
    {
        public EditSpreadDiscsPage()
        {
            // Builds the page's controls from its XAML markup, so named elements are unset until
            // this call returns.
            InitializeComponent();
        }
    }
}
