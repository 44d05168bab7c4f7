/*
 * Defines a XAML-compiled page tagged with the EasyMix feature attribute, whose constructor only
 * builds its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MaterialFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Attributes.Feature(Core.Models.Features.FeatureType.EasyMix)]
    public partial class EasyMixPage : BaseContentPage
    {
        public EasyMixPage()
        {
            // Controls named in the XAML stay null until this call runs.
            InitializeComponent();
        }
    }
}
