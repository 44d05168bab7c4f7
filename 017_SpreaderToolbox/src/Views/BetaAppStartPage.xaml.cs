/*
 * Code-behind for a page built from XAML compiled at build time; construction only loads that
 * markup.
 */
using System.Runtime.CompilerServices;
using SpreaderToolbox.ViewModels;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BetaAppStartPage : BaseContentPage
    {
        public BetaAppStartPage()
        {
            // Builds the controls declared in the page's XAML, so it must run before code uses
            // named elements.
            InitializeComponent();
        }
    }
}
