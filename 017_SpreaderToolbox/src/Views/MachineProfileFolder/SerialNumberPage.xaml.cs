/*
 * XAML page for the machine-profiles feature, compiled at build time, whose code-behind only loads
 * its markup when constructed.
 */
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.Views.CustomViews;
using System.Diagnostics.CodeAnalysis;
using SpreaderToolbox.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MachineProfileFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.MachineProfiles)]
    public partial class SerialNumberPage : BaseContentPage
    {
        public SerialNumberPage()
        {
            // Builds the controls declared in the page's XAML; without it the page shows nothing.
            InitializeComponent();
        }
    }
}
