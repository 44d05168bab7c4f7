using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.BluetoothFolder;

/// <summary>
/// A page where you can view your user profile,
/// filter by country and start a synchronization
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class UserProfilePage : BaseContentPage
{
    /// <summary>
    ///  Initializing view with necessary components.
    /// </summary>
    public UserProfilePage()
    {
        // Loads the XAML layout, whose compiled bindings expect a UserProfilePageViewModel as
        // binding context.
        InitializeComponent();
    }
}
