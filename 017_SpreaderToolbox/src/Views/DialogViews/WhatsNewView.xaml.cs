/*
 * Xamarin.Forms code-behind view, tagged with ViewProvider for WhatsNewDialogViewModel, whose XAML
 * is compiled at build time.
 */
using SpreaderToolbox.ViewModels.DialogViewModels;
using Selviria.IoM.UIFramework.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.DialogViews
{
    [ViewProvider(typeof(WhatsNewDialogViewModel))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhatsNewView : ContentView
    {
        public WhatsNewView()
        {
            // Loads the paired XAML markup; named elements from it stay null until this call runs.
            InitializeComponent();
        }
    }
}
