/*
 * Abstracts creating an ItemCell for any view model implementing IItemViewModel.
 */
using Selviria.IoM.UIFramework.ViewModels;

namespace Selviria.IoM.UIFramework
{
    public interface IItemCellsGenerator
    {
        ItemCell GetCellForViewModel<TViewModel>(TViewModel viewModel)
            where TViewModel : IItemViewModel;
    }
}
