/*
 * Code-behind for a BaseContentPage whose constructor only builds its XAML layout, which is
 * compiled at build time.
 */
using SpreaderToolbox.Resx;
using SpreaderToolbox.ViewModels;

using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigPage : BaseContentPage
    {
        public ConfigPage()
        {
            // Creates the controls declared in the page's XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
