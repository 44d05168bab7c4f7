/*
 * A StackLayout that loads its XAML layout, then gives three images the same orange checkmark icon
 * and the glass image a search button icon.
 */
using SpreaderToolbox.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.CustomViews.DiaryViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiaryFilterView : StackLayout
    {
        public DiaryFilterView()
        {
            InitializeComponent();
            // The named images are only assigned by InitializeComponent, so their sources must be
            // set after that call.
            ErstelltImage.Source = NamedResource.Icon("icon_haken_orange");
            VerwendetImage.Source = NamedResource.Icon("icon_haken_orange");
            SteuImage.Source = NamedResource.Icon("icon_haken_orange");
            FilterGlassImg.Source = NamedResource.ButtonIcon("icon_suche");
        }
    }
}
