/*
 * Code-behind for a XAML-defined button deriving from TalroTor, with compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrimaryRectButton : TalroTor
    {
        public PrimaryRectButton()
        {
            // Builds the elements declared in the paired XAML.
            InitializeComponent();
        }
    }
}
