/*
 * A compiled XAML page tagged with the machine profile feature; its only code loads its markup.
 */
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Attached;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MachineProfileFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.MachineProfile)]
    public partial class MachineProfileFeaturesPage : BaseContentPage
    {
        public MachineProfileFeaturesPage()
        {
            // Builds the controls declared in the paired XAML file; without this call none of them
            // are created.
            InitializeComponent();
        }
    }
}
