/*
 * Code-behind for a resource dictionary whose entries come from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonTemplates : ResourceDictionary
    {
        public ButtonTemplates()
        {
            // Adds the XAML-defined resources; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
