using Acr.UserDialogs;
using Selviria.IoM.UIFramework;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.DiaryModels;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.Helpers;
using SpreaderToolbox.Resources;
using SpreaderToolbox.ViewModels.DiaryFolder;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.DiaryFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.BrandAndDiary)]
    public partial class SpreadSettingPage : BaseContentPage
    {
    }
}
