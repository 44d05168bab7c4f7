/*
 * Code-behind for a Xamarin.Forms page tagged with the Diary feature, whose only logic is loading
 * its compiled XAML layout.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.DiaryService.Abstract;
using SpreaderToolbox.ViewModels.DiaryFolder;
using SpreaderToolbox.Core.Models.Features;

namespace SpreaderToolbox.Views.DiaryFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]                           

    [Feature(FeatureType.Diary)]
    public partial class DiaryOverviewPage : BaseContentPage
    {

        public DiaryOverviewPage()
        {
            // Builds the controls declared in the XAML, so named elements stay null until this
            // call returns.
            InitializeComponent();
        }
    }
}
