using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.CoreLibrary.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder
{
    /// <summary>
    /// Shows a photo page with the two tracks.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Attributes.Feature(FeatureType.FieldChecklist)]
    public partial class EasycheckPhotoPage : BaseContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EasycheckPhotoPage"/> class.
        /// </summary>
        public EasycheckPhotoPage()
        {
            // InitializeComponent builds the elements declared in the XAML, so named controls stay
            // null until it has run.
            InitializeComponent();
        }
    }
}
