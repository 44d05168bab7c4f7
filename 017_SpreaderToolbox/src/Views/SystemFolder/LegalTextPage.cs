/*
 * Code-behind for a XAML page; all of its content comes from markup compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.SystemFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LegalTextPage : BaseContentPage
    {
        public LegalTextPage()
        {
            InitializeComponent();
        }
    }
}
