/*
 * Page code-behind, compiled with its XAML, whose constructor just builds the XAML-defined layout.
 */
using SpreaderToolbox.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : BaseContentPage
    {
        public ContactPage()
        {
            // Generated from the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
