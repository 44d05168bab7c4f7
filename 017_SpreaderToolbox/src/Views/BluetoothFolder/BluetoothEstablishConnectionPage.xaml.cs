/*
 * Ties the connection-establishment view to the page's place in the visual tree: attaching the
 * page starts the view with the binding context as its delegate, and detaching tells the view it
 * was removed.
 */
using System.Threading;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Prism.Navigation;
using Selviria.IoM.UIFramework.BLE.ConnectionEstablishment;

namespace SpreaderToolbox.Views.BluetoothFolder
{
    [Feature(FeatureType.Bluetooth)]
    public sealed partial class BluetoothEstablishConnectionPage : BaseContentPage
    {
        public BluetoothEstablishConnectionPage()
        {
            InitializeComponent();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent is null)
            {
                ConnectionEstablishmentView.NotifyRemoved();
            }
            else
            {
                // The binding context must implement IConnectionEstablishmentDelegate or the cast
                // throws; the default token cannot be cancelled.
                ConnectionEstablishmentView.Start((IConnectionEstablishmentDelegate)BindingContext, default(CancellationToken));
            }
        }
    }
}
