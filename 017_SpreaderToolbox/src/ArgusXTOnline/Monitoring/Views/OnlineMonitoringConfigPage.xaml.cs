/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Views
{
    using SpreaderToolbox.Resx;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnlineMonitoringConfigPage : BaseContentPage
    {
        public OnlineMonitoringConfigPage()
        {
            // Builds the controls declared in XAML; they are null until this runs.
            InitializeComponent();
        }
    }
}
