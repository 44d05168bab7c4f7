/*
 * Code-behind for a XAML-defined page whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LegalPage : BaseContentPage
    {
        public LegalPage()
        {
            // Builds the controls declared in the XAML into this page.
            InitializeComponent();
        }
    }
}
