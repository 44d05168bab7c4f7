using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.ViewModels.DiaryFolder;
using SpreaderToolbox.ViewModels.Helper;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.DiaryFolder
{
    [FeatureAttribute(FeatureType.SpreadDiary)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpreadSettingPage : BaseContentPage
    {
    }
}
