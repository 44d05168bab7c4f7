/*
 * Code-behind for a Xamarin.Forms page whose whole content is defined in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.SettingsFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeatureDescriptionsPage : BaseContentPage
    {
        public FeatureDescriptionsPage()
        {
            // Builds the XAML-defined controls, and named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
