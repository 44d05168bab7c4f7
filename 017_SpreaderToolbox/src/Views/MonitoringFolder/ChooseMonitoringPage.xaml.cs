/*
 * Declares a page whose XAML is compiled at build time and whose constructor only builds its
 * markup-defined content.
 */
namespace SpreaderToolbox.Views.MonitoringFolder {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ChooseMonitoringPage : SpreaderToolbox.BaseContentPage {
        
        public ChooseMonitoringPage() {
            // Creates the elements declared in the page's XAML.
            this.InitializeComponent();
        }
    }
}
