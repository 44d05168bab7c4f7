/*
 * Page whose layout comes entirely from its build-time compiled XAML, tagged for the
 * EasyMixToolbox feature.
 */
using Selviria.IoM.UIFramework;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MachineProfileFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.EasyMixToolbox)]
    public partial class EnterMachineNumberPage : BaseContentPage
    {
        public EnterMachineNumberPage()
        {
            // Builds the XAML-defined controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
