using Selviria.IoM.MQTTerGateway.PublicTypes.Diary;
using SpreaderToolbox.API.Clients;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Managers;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.MQTT.DiaryService;
using SpreaderToolbox.ProductDatabase;
using SpreaderToolbox.Synchronization.Entities.Diaries;
using SpreaderToolbox.ViewModels;
using SpreaderToolbox.ViewModels.DiaryFolder;
using System.Runtime.ExceptionServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.DiaryFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.AusbringerAuswertung_Diary)]
    public partial class SpreadSettingPage : BaseContentPage
    {
    }
}
