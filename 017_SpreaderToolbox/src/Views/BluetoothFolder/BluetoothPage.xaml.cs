using SpreaderToolbox.ViewModels.BluetoothFolder;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.BluetoothFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.Bluetooth)]
    public partial class BluetoothPage : BaseContentPage
    {
        public BluetoothPage()
        {
            // Named elements such as HeaderFrame and Diagnose stay null until this builds the XAML
            // tree.
            InitializeComponent();
        }
    }
}
