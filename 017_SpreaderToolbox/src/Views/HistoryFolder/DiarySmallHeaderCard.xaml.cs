/*
 * Code-behind for a Card view whose layout is declared in XAML and compiled at build time.
 */
namespace SpreaderToolbox.Views.HistoryFolder;

using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Table;
using Xamarin.Forms.Xaml;
using ViewModels.HistoryFolder;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DiarySmallHeaderCard : Card
{
    public DiarySmallHeaderCard()
    {
        // Builds the XAML-declared content, so named elements exist only after this call.
        InitializeComponent();
    }
}
