/*
 * Builds the ButtonTemplates resource dictionary, loading its XAML-defined resources through
 * InitializeComponent.
 */
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonTemplates : ResourceDictionary {
        public ButtonTemplates() {
            InitializeComponent();
        }
    }
}
