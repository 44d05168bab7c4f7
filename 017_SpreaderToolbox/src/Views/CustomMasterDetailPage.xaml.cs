namespace SpreaderToolbox.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SpreaderToolbox.ViewModels;

/// <summary>
/// Custom Master Detail Page that uses the MenuItems from the CustomMasterDetailPageViewModel.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CustomMasterDetailPage : MasterDetailPage
{
    public CustomMasterDetailPage()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Invoked whenever the page's parent is set.
    /// </summary>
    protected override void OnParentSet()
    {
        base.OnParentSet();

        // A null parent means the page has left the view stack, so the view model is told in order
        // to clean up.
        if (this.Parent == null)
        {
            (this.BindingContext as CustomMasterDetailPageViewModel)?.OnRemovedFromViewStack();
        }
    }

    /// <summary>
    /// Read by Prism's MasterDetailPage navigation: keeping the menu open after navigating suits
    /// tablets and desktops, while on phones it would cover the new page.
    /// </summary>
    public bool IsPresentedAfterNavigation
        => Device.Idiom != TargetIdiom.Phone;
}
