/*
 * Code-behind for a XAML resource dictionary whose markup is compiled at build time.
 */
using Selviria.IoM.UIFramework;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StylePrimaryButton : ResourceDictionary
    {
        public StylePrimaryButton()
        {
            // Loads the resources declared in the paired XAML into this dictionary.
            InitializeComponent();
        }
    }
}
