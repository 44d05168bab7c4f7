/*
 * Code-behind for a XAML-compiled page deriving from BaseContentPage, marked with a FullAccess
 * Feature attribute.
 */
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MachineProfileFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.FullAccess)]
    public partial class EditFeaturesPage : BaseContentPage
    {
        public EditFeaturesPage()
        {
            // Builds the page's elements from its XAML; fields for named elements stay null until
            // this runs.
            InitializeComponent();
        }
    }
}
