/*
 * Code-behind for a XAML-compiled page marked with the BLUETOOTH_VERSION feature attribute,
 * deriving from BaseContentPage.
 */
using SpreaderToolbox.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.BluetoothFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(Core.Models.Features.FeatureType.BLUETOOTH_VERSION)]
    public partial class BluetoothVersionPage : BaseContentPage
    {
        public BluetoothVersionPage()
        {
            // Builds the controls declared in XAML; named elements are null until this call runs.
            InitializeComponent();
        }
    }
}
