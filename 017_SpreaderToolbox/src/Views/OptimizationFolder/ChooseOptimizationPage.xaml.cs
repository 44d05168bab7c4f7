/*
 * Code-behind for a page derived from BaseContentPage, with its XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseOptimizationPage : BaseContentPage
    {
        public ChooseOptimizationPage()
        {
            // Builds the controls declared in the page's XAML, so it must run before they are
            // touched.
            InitializeComponent();
        }
    }
}
