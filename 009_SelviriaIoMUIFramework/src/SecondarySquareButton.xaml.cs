/*
 * Code-behind for another XAML-defined button built on AmaSquareButton, with compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecondarySquareButton : AmaSquareButton
    {
        public SecondarySquareButton()
        {
            // Builds the elements declared in the paired XAML.
            InitializeComponent();
        }
    }
}
