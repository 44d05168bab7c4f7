/*
 * Bottom sheet owned by a SelectValueFieldViewModel. Its values and item view models come from the
 * field, its title is the field's Description or empty, and each selection is also forwarded to
 * the field's ValueSelectedCommand.
 */
using Selviria.IoM.UIFramework.Services;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Selviria.IoM.UIFramework.ViewModels.ItemSelection
{
    internal sealed class SelectValueBottomSheetViewModel<TValue> : BaseSelectValueBottomSheetViewModel<TValue>
    {
        private readonly SelectValueFieldViewModel<TValue> _fieldViewModel;

        public SelectValueBottomSheetViewModel(
            IOverlayService overlayService,
            IMainThread mainThread,
            SelectValueFieldViewModel<TValue> fieldViewModel) : base(
            overlayService,
            mainThread,
            fieldViewModel.Description ?? string.Empty)
            => _fieldViewModel = fieldViewModel;

        public override async Task<IList<TValue>> LoadValues()
            => await _fieldViewModel.LoadValues().ConfigureAwait(false);

        public override SelectValueItemViewModel CreateItemViewModel(TValue value)
            => _fieldViewModel.CreateItemViewModel(value);

        internal override async Task OnValueSelected(SelectValueItemViewModel itemViewModel)
        {
            await base.OnValueSelected(itemViewModel).ConfigureAwait(false);
            // Runs after the base has updated the selection, closed the overlay and completed the
            // wait; a null command, or one whose CanExecute is false, is skipped.
            if (_fieldViewModel.ValueSelectedCommand?.CanExecute(itemViewModel) == true)
                _fieldViewModel.ValueSelectedCommand.Execute(itemViewModel);
        }
    }
}
