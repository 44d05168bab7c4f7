/*
 * Code-behind for a XAML page, compiled at build time and tagged with a feature attribute; its
 * constructor only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.Models.UI.CustomControls;
using SpreaderToolbox.Resx;


namespace SpreaderToolbox.Views.DiaryFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.NewVersion)]
    public partial class DiaryPage : BaseContentPage
    {
        public DiaryPage()
        {
            // Builds the controls declared in the page's XAML, so named elements can be used only
            // after this call.
            InitializeComponent();
        }
    }
}
