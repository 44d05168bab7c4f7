using System.ComponentModel;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.Login
{
    public interface ILoginViewModel : INotifyPropertyChanged
    {
        string PrimaryButtonText { get; }
        string SecondaryButtonText { get; }
        string TertiaryButtonText { get; }
        string Title { get; }
        string Description { get; }
        string UsernameDescription { get; }
        string PasswordDescription { get; }
        ImageSource ErrorImageSource { get; }
        ImageSource LogoImageSource { get; }
        IButtonViewModel PrimaryButtonItem { get; }
        IButtonViewModel SecondaryButtonItem { get; }
        IButtonViewModel TertiaryButtonItem { get; }
        INavigationBarViewModel NavigationBarItem { get; }
        ITextFieldViewModel UserTextField { get; }
        ITextFieldViewModel PasswordTextField { get; }
        string Error { get; set; }
        bool HasError { get; set; }
    }
}
