/*
 * Code-behind for a compiled XAML page tagged with the EasycheckPhoto feature, whose only own work
 * is building its markup-defined content when constructed.
 */
using Prism.Events;
using Prism.Navigation;
using SpreaderToolbox.Core.Entities;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.Models.Calibration;
using SpreaderToolbox.Models.Messages;
using SpreaderToolbox.Services;
using SpreaderToolbox.ViewModels.OptimizationFolder;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.EasycheckPhoto)]
    public partial class EasycheckPhotoPage: BaseContentPage
    {
        public EasycheckPhotoPage()
        {
            // InitializeComponent is generated from the XAML and creates the page's elements, so
            // it must run before any named element is used.
            this.InitializeComponent();
        }
    }
}
