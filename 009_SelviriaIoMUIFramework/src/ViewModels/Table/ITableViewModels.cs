using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.Table
{
    public interface ITableItemViewModel : IItemViewModel, INotifyPropertyChanged
    {
        string Text { get; }
        FontAttributes FontAttributes { get; }
        Color TextColor { get; }
    }

    public interface ITableHeaderViewModel : ITableItemViewModel
    {
        ImageSource ImageSource { get; }
        bool IsTextVisible { get; }
        bool IsImageVisible { get; }
        string IconSourceName { get; }
    }

    public interface ITableGridViewModel : INotifyPropertyChanged
    {
        IReadOnlyCollection<Row<IItemViewModel>> TableItems { get; }
        int ColumnCount { get; }
    }
}
