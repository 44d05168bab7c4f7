/*
 * Code-behind whose constructor calls InitializeComponent to apply this control's XAML, which is
 * compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TertiaryRectButton : TalroTor
    {
        public TertiaryRectButton()
        {
            InitializeComponent();
        }
    }
}
