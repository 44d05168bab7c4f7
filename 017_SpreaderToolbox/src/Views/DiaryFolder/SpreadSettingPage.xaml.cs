/*
 * Code-behind for a Xamarin.Forms page with compiled XAML, tagged with the Diary feature
 * attribute.
 */
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;

using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.DiaryFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.Diary)]
    public partial class SpreadSettingPage : BaseContentPage
    {
        public SpreadSettingPage()
        {
            // Builds the XAML-defined controls, which must exist before any named element is used.
            InitializeComponent();
        }
    }
}
