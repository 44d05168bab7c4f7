/*
 * Code-behind for another XAML-defined button built on AmaCircleButton, with compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecondaryCircleButton : AmaCircleButton
    {
        public SecondaryCircleButton()
        {
            // Builds the elements declared in the paired XAML.
            InitializeComponent();
        }
    }
}
