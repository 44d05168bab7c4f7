using Selviria.IoM.AppFramework.Core.Models.Logging.Generic;
using Selviria.IoM.AppFramework.Core.Navigation.Attributes;
using Selviria.IoM.AppFramework.Core.Service.Interfaces.Logging;
using Prism.Ioc;
using Prism.Navigation;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.ViewModels.DiaryFolder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.DiaryFolder
{
    [XamlFilePath("Views/DiaryFolder/SpreadSettingPage.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(Core.Models.Features.FeatureType.DiaryList)]
    public partial class SpreadSettingPage : BaseContentPage
    {
    }
}
