/*
 * Compiles a XAML-defined style dictionary at build time and loads its entries on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StyleRaisedButton : ResourceDictionary
    {
        public StyleRaisedButton()
        {
            // Loads the entries declared in the paired XAML; without this call the dictionary
            // stays empty.
            InitializeComponent();
        }
    }
}
