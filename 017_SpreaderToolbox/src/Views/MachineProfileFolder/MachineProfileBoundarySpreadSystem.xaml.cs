/*
 * Code-behind for a XAML page, compiled at build time and tagged as an expert feature; it only
 * loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.ViewModels;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.ViewModels.MachineProfileFolder;

namespace SpreaderToolbox.Views.MachineProfileFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.ExpertFeatures)]
    public partial class MachineProfileBoundarySpreadSystem : BaseContentPage
    {
        public MachineProfileBoundarySpreadSystem()
        {
            // Builds the controls declared in the matching XAML, so it must run before they are
            // used.
            InitializeComponent();
        }
    }
}
