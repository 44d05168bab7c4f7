using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.DiaryFolder
{
    [FeatureAttribute(FeatureType.EasyMix)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpreadSettingPage : BaseContentPage
    {
    }
}
