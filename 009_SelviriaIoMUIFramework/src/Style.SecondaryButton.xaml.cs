/*
 * Code-behind for a resource dictionary whose resources come from its paired, precompiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StyleSecondaryButton : ResourceDictionary
    {
        public StyleSecondaryButton()
        {
            // Loads the XAML-defined resources into this dictionary; skipping it leaves the
            // dictionary empty.
            InitializeComponent();
        }
    }
}
