/*
 * Read-only text field that picks its value from its own bottom sheet: tapping the trailing arrow
 * or focusing the field opens the sheet, and the chosen item's Name becomes Text. The field itself
 * implements LoadValues and CreateItemViewModel, which the sheet calls back into, while
 * SetPropertyWhenSelected and GetSelectedItem pass straight through to the sheet. Initialize loads
 * the values early and can preselect the first item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.Services;
using CommunityToolkit.Mvvm.Input;
using Xamarin.Essentials.Interfaces;

namespace Selviria.IoM.UIFramework.ViewModels.ItemSelection
{
    public abstract class SelectValueFieldViewModel<TValue> : TextFieldViewModel, ISelectValueFieldViewModel,
        ISelectValueLoader<TValue>
    {
        private readonly IMainThread _mainThread;
        private readonly SelectValueBottomSheetViewModel<TValue> _bottomSheetViewModel;

        protected SelectValueFieldViewModel(
            IOverlayService overlayService,
            IMainThread mainThread,
            string description = null,
            bool autoSelectFirst = false) : base(
            description: description)
        {
            _mainThread = mainThread;
            IsReadOnly = true;
            // The sheet gets this field as its source and reads Description for its title, which
            // the base constructor has already set.
            _bottomSheetViewModel = new SelectValueBottomSheetViewModel<TValue>(overlayService, mainThread, this);
            TrailingIconSource = Icons.ARROW_DOWN.ToIconFont();
            TrailingIconCommand = new AsyncRelayCommand(ShowBottomSheet);
            AutoSelectFirst = autoSelectFirst;
        }

        public bool AutoSelectFirst { get; }
        public ICommand? ValueSelectedCommand { get; set; }

        public async Task<SelectValueItemViewModel?> GetSelectedItem()
            => await _bottomSheetViewModel.GetSelectedItem().ConfigureAwait(false);

        public async Task HandleFocused()
            => await ShowBottomSheet().ConfigureAwait(false);

        private async Task ShowBottomSheet()
        {
            var selected = await _bottomSheetViewModel.ShowAndWaitForSelection().ConfigureAwait(false);
            // Text changes on the main thread. A dismissal without a new choice keeps the
            // previously selected name, and with no selection at all Text becomes empty.
            _mainThread.BeginInvokeOnMainThread(() => { Text = selected?.Name ?? string.Empty; });
        }

        public async Task Initialize()
        {
            var selectedValue = await _bottomSheetViewModel.GetSelectedItem().ConfigureAwait(false);
            // Auto-selection applies only when nothing is selected after loading; with an empty
            // list the field stays blank.
            if (selectedValue == null && AutoSelectFirst)
            {
                selectedValue = _bottomSheetViewModel.ItemViewModels.FirstOrDefault();
                if (selectedValue != null)
                    selectedValue.IsSelected = true;
            }
            _mainThread.BeginInvokeOnMainThread(() =>
            {
                Text = selectedValue == null ? string.Empty : selectedValue.Name;
                // Pushes the selected Value, including an auto-selected one, to the registered
                // properties, because setting IsSelected alone does not do that.
                _bottomSheetViewModel.TryToInformProperties();
            });
        }

        public ISelectValueFieldViewModel SetPropertyWhenSelected<T>(T obj, string propertyName) where T : System.ComponentModel.INotifyPropertyChanged
        {
            _bottomSheetViewModel.SetPropertyWhenSelected(obj, propertyName);
            return this;
        }



        public abstract Task<IList<TValue>> LoadValues();

        public abstract SelectValueItemViewModel CreateItemViewModel(TValue value);
    }
}
