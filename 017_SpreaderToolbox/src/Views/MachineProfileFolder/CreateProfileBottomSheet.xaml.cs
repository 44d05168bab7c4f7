/*
 * A StackLayout bottom sheet whose child elements come from compiled XAML, tagged with its view
 * model type and a profile selection feature type.
 */
using System.Linq.Expressions;
using Selviria.IoM.UIFramework.Attributes;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SpreaderToolbox.ViewModels.MachineProfileFolder;

namespace SpreaderToolbox.Views.MachineProfileFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ViewProvider(typeof(CreateProfileBottomSheetViewModel))]
    [Feature(FeatureType.ProfileSelection)]
    public partial class CreateProfileBottomSheet : StackLayout
    {
        public CreateProfileBottomSheet()
        {
            // Builds the XAML-declared children; until it runs, the layout is empty.
            InitializeComponent();
        }        
    }
}
