using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using SpreaderToolbox.Core.Services;
using Xamarin.CommunityToolkit.Extensions;
using Selviria.IoM.AppFramework.Core.Spread;
using SpreaderToolbox.ProductDatabase.DomainModels;
using Selviria.IoM.AppFramework.CAN.Models.Spreader;
using Xamarin.CommunityToolkit.UI.Views.Options;
using SpreaderToolbox.Synchronization.Interfaces;
using SpreaderToolbox.MQTT.DataTransferObjects.BroadcastData;
using SpreaderToolbox.CalculationsCore.CalibrationFactorCalculation;
using Selviria.SelmeRo.CommonTypes.Interfaces.CalibrationFactorCalculation;

namespace SpreaderToolbox.Views.DiaryFolder.CalibrationtradingtestFolder
{
    public partial class CalibrationTradingTestPage : ContentPage
    {
        /// <summary>
        /// Holds no logic of its own; the constructor only loads the page's XAML.
        /// </summary>
        public CalibrationTradingTestPage()
        {
            // Must stay first: elements declared in the XAML exist only after this runs.
            InitializeComponent();
        }
    }
}
