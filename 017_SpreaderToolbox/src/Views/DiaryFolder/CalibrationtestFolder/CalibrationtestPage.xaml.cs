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

namespace SpreaderToolbox.Views.DiaryFolder.CalibrationtestFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationTestPage : ContentPage
    {
        /// <summary>
        /// Stopwatch text, colours and button states all come from bindings; nothing here sets
        /// BindingContext, so they stay unset until one is given.
        /// </summary>
        public CalibrationTestPage()
        {
            InitializeComponent();
        }
    }
}
