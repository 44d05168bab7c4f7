/*
 * Declares a Xamarin.Forms page, tagged with the Diary feature type, whose layout comes from its
 * XAML compiled at build time.
 */
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.HistoryFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.Diary)]
    public partial class DiaryHistoryPage : BaseContentPage
    {
        public DiaryHistoryPage()
        {
            // Builds the controls defined in the XAML.
            InitializeComponent();
        }
    }
}
