using System.ComponentModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    /// <summary>
    /// Marks a view model shown as one cell of a table or grid.
    /// </summary>
    public interface IItemViewModel
    {
    }
}

namespace Selviria.IoM.UIFramework.ViewModels
{
    /// <summary>
    /// Marks a view model that a list of mixed UI items (buttons, cells) may hold.
    /// </summary>
    public interface IUiComponent
    {
    }

    /// <summary>
    /// A row of a cell list; the CellTemplateSelector picks the cell view by the concrete kind.
    /// </summary>
    public interface ICellViewModel : INotifyPropertyChanged
    {
    }

    public interface ITextFieldViewModel : INotifyPropertyChanged
    {
        ImageSource LeadingIconSource { get; }
        ImageSource TrailingIconSource { get; set; }
        string Description { get; }
        string TrailingText { get; }
        string PreviousValue { get; }
        Keyboard Keyboard { get; }
        ReturnType ReturnType { get; }
        string Text { get; set; }
        string Placeholder { get; set; }
        string HelpText { get; set; }
        string ErrorText { get; set; }
        bool IsPassword { get; set; }
        bool IsEnabled { get; set; }
        bool IsFocused { get; set; }
        bool HasError { get; set; }
        bool IsReadOnly { get; set; }
        bool IsVisible { get; set; }
        ICommand FocusChangedCommand { get; set; }
        ICommand TrailingIconCommand { get; set; }
        ICommand TextChangedCommand { get; set; }
        ICommand TextCompletedCommand { get; set; }
        ICommand ReturnCommand { get; set; }
        object TrailingIconCommandParameter { get; set; }
        object TextChangedCommandParameter { get; set; }
        object TextCompletedCommandParameter { get; set; }
        object ReturnCommandParameter { get; set; }
    }

    public interface IStepIndicatorViewModel : INotifyPropertyChanged
    {
        string Title { get; set; }
        int ActualCount { get; set; }
        int ActualStep { get; set; }
        Color ActualColor { get; set; }
        IAsyncRelayCommand<int> ChangeCommand { get; set; }
    }

    public interface IExpandableViewModel : INotifyPropertyChanged
    {
        bool IsExpanded { get; }
        string Title { get; }
        ImageSource ExpandableImageSource { get; }
        ICommand ExpandCommand { get; }
    }
}
