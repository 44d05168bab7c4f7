using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.NavigationBar
{
    public interface INavigationBarViewModel : INotifyPropertyChanged
    {
        string Title { get; set; }
        ImageSource LeadingImageSource { get; set; }
        string LeadingText { get; set; }
        ImageSource TrailingImageSource { get; set; }
        string TrailingText { get; set; }
        ICommand LeadingCommand { get; set; }
        object LeadingCommandParameter { get; set; }
        ICommand TrailingCommand { get; set; }
        object TrailingCommandParameter { get; set; }
    }
}
