using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework.ViewModels.Overlays;

namespace Selviria.IoM.UIFramework.ViewModels.ItemSelection
{
    public interface ISelectValueBottomSheetViewModel : IBottomSheetWithNavigationViewModel, INotifyPropertyChanged
    {
        ICommand ValueSelectedCommand { get; }
        IList<SelectValueItemViewModel> ItemViewModels { get; }
        bool IsLoading { get; }
        void OnClosed();
        ISelectValueBottomSheetViewModel SetPropertyWhenSelected<T>(T obj, string propertyName) where T : INotifyPropertyChanged;
    }

    public interface ISelectValueFieldViewModel : ITextFieldViewModel
    {
        ICommand? ValueSelectedCommand { get; set; }
        Task Initialize();
        Task HandleFocused();
        Task<SelectValueItemViewModel?> GetSelectedItem();
        ISelectValueFieldViewModel SetPropertyWhenSelected<T>(T obj, string propertyName) where T : INotifyPropertyChanged;
    }

    public interface ISelectValueLoader<TValue>
    {
        Task<IList<TValue>> LoadValues();
        SelectValueItemViewModel CreateItemViewModel(TValue value);
    }
}
