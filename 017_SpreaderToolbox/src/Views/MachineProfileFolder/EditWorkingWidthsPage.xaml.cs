using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.ViewModels.MachineProfileFolder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MachineProfileFolder
{
    /// <summary>
    /// Edit working width page, letting the user set the working widths of a spreader.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.MachineProfiles)]
    public partial class EditWorkingWidthsPage : BaseContentPage
    {
        /// <summary>
        /// Creates a <see cref="EditWorkingWidthsPage"/> instance.
        /// </summary>
        public EditWorkingWidthsPage()
        {
            // Builds the controls declared in the XAML and assigns named fields such as
            // CustomWorkingWidthInputField, which stay null until this runs.
            InitializeComponent();
        }
    }
}
