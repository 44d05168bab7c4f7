/*
 * Code-behind for a page whose whole layout comes from XAML compiled at build time.
 */
namespace SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder {
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationAidOpeningVersionPage : BaseContentPage {
        
        public CalibrationAidOpeningVersionPage() {
            // Builds the XAML-declared controls, so they exist only after this call.
            this.InitializeComponent();
        }
    }
}
