/*
 * Bottom-sheet picker that loads values through the abstract LoadValues, wraps each one with
 * CreateItemViewModel, and lets the caller await the chosen item. ShowAndWaitForSelection opens
 * the overlay, loads the values if needed, and returns once OnValueSelected or OnClosed completes
 * the current TaskCompletionSource. ItemViewModels is shared by every path and is reloaded only
 * while empty, guarded by a one-slot semaphore. Objects registered through SetPropertyWhenSelected
 * receive the selected item's Value by reflection whenever a result is set.
 */
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials.Interfaces;

namespace Selviria.IoM.UIFramework.ViewModels.ItemSelection
{
    public abstract class BaseSelectValueBottomSheetViewModel<TValue>
        : ObservableObject, ISelectValueBottomSheetViewModel, ISelectValueLoader<TValue>
    {
        private readonly IOverlayService _overlayService;
        private readonly IMainThread _mainThread;
        private readonly ICommand _valueSelectedCommand;
        /// <summary>
        /// Allows one InitValues at a time, so overlapping callers wait and then see the already
        /// loaded list instead of loading twice.
        /// </summary>
        private readonly SemaphoreSlim _loadingSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Replaced on every ShowAndWaitForSelection, so a later call waits for a new result.
        /// Completion uses TrySetResult, so only the first of a selection and a close counts.
        /// </summary>
        private TaskCompletionSource<SelectValueItemViewModel> _taskCompletionSource =
            new TaskCompletionSource<SelectValueItemViewModel>();

        private bool _isLoading = true;
        public IList<SelectValueItemViewModel> ItemViewModels { get; private set; } = new List<SelectValueItemViewModel>();

        /// <summary>
        /// Maps each observed object to the properties to set; a property registered twice appears
        /// twice in its list and is set twice.
        /// </summary>
        private Dictionary<INotifyPropertyChanged, List<PropertyInfo>> _observingObjects =
            new Dictionary<INotifyPropertyChanged, List<PropertyInfo>>();

        protected BaseSelectValueBottomSheetViewModel(
            IOverlayService overlayService,
            IMainThread mainThread,
            string title,
            bool fullSize = false)
        {
            FullSize = fullSize;
            _overlayService = overlayService;
            _mainThread = mainThread;
            _valueSelectedCommand = new AsyncRelayCommand<SelectValueItemViewModel>(OnValueSelected);
            NavigationBarViewModel = new NavigationBarViewModel(title);
        }

        public abstract Task<IList<TValue>> LoadValues();

        public abstract SelectValueItemViewModel CreateItemViewModel(TValue value);

        public async Task<SelectValueItemViewModel> ShowAndWaitForSelection()
        {
            _taskCompletionSource = new TaskCompletionSource<SelectValueItemViewModel>();
            // The overlay is shown before loading, so the sheet can appear in its loading state
            // while values arrive.
            await _overlayService.ShowOverlay(this).ConfigureAwait(false);
            await InitValues().ConfigureAwait(false);
            return await _taskCompletionSource.Task.ConfigureAwait(false);
        }

        protected virtual bool ShouldReloadValues()
        {
            return ItemViewModels.Count == 0;
        }

        internal async Task InitValues()
        {
            try
            {
                await _loadingSemaphore.WaitAsync().ConfigureAwait(false);
                // Once items exist, later calls return here; the finally block still clears
                // IsLoading and releases the semaphore.
                if (!ShouldReloadValues())
                    return;
                IsLoading = true;
                IList<TValue> values = await LoadValues().ConfigureAwait(false);
                // A new list replaces the old one, and the change is announced on the main thread
                // only after the list is filled.
                ItemViewModels = new List<SelectValueItemViewModel>();
                foreach (var value in values)
                {
                    var itemViewModel = CreateItemViewModel(value);
                    // A null value is stored as a fresh object, so Value is never null.
                    itemViewModel.Value = value ?? new object();
                    ItemViewModels.Add(itemViewModel);
                }
                _mainThread.BeginInvokeOnMainThread(
                    () => { OnPropertyChanged(nameof(ItemViewModels)); });
            }
            finally
            {
                // Runs on success, early return and failure alike; an exception from LoadValues
                // still propagates to the caller afterwards.
                _mainThread.BeginInvokeOnMainThread(() => IsLoading = false);
                _loadingSemaphore.Release();
            }
        }

        internal virtual async Task OnValueSelected(SelectValueItemViewModel itemViewModel)
        {
            if (itemViewModel == null)
                return;
            // Clearing every item first leaves at most one loaded item with IsSelected set.
            foreach (var item in ItemViewModels)
            {
                item.IsSelected = false;
            }
            itemViewModel.IsSelected = true;
            // The overlay is closed before the waiting caller is released with the selection.
            await _overlayService.CloseOverlay(this).ConfigureAwait(true);
            SetTaskCompletionSourceResult();
        }

        public async Task<SelectValueItemViewModel> GetSelectedItem()
        {
            await InitValues().ConfigureAwait(false);
            return ItemViewModels.FirstOrDefault(i => i.IsSelected);
        }

        public ISelectValueBottomSheetViewModel SetPropertyWhenSelected<T>(T obj, string propertyName)
            where T : INotifyPropertyChanged
        {
            var propertyInfos = new List<PropertyInfo>();
            if (_observingObjects.ContainsKey(obj))
            {
                propertyInfos = _observingObjects[obj];
            }
            var propertyInfo = obj.GetType().GetProperty(propertyName);
            propertyInfos.Add(propertyInfo);
            _observingObjects[obj] = propertyInfos;
            // If an item is already selected, the newly registered property receives its Value
            // right away.
            TryToInformProperties();
            return this;
        }


        internal void TryToInformProperties()
        {
            var selectedValue = ItemViewModels.FirstOrDefault(item => item.IsSelected);
            if (selectedValue == null)
                return;
            try
            {
                // An exception from any setter, such as a Value of the wrong type, ends the loop
                // and is discarded, so the remaining properties are skipped for that call.
                foreach (var item in _observingObjects)
                {
                    foreach (var prop in item.Value)
                    {
                        prop.SetValue(item.Key, selectedValue.Value);
                    }
                }
            }
            catch
            {

            }
        }

        void ISelectValueBottomSheetViewModel.OnClosed()
        {
            // Completes the pending wait with the current selection: null if nothing was ever
            // chosen, or the earlier item if the sheet is dismissed after a previous choice.
            SetTaskCompletionSourceResult();
        }

        private void SetTaskCompletionSourceResult()
        {
            var selectedItemViewModel = ItemViewModels.FirstOrDefault(item => item.IsSelected);
            _taskCompletionSource.TrySetResult(selectedItemViewModel);
            TryToInformProperties();
        }

        ICommand ISelectValueBottomSheetViewModel.ValueSelectedCommand => _valueSelectedCommand;

        public INavigationBarViewModel NavigationBarViewModel { get; set; }

        /// <summary>
        /// Shown as a bottom sheet that closes on an outside tap but not on a swipe down.
        /// </summary>
        public OverlayService.OverlayType OverlayType => OverlayService.OverlayType.BOTTOM_SHEET;
        public bool UseSwipeDownToClose => false;
        public bool UseClickOutsideToClose => true;

        public bool FullSize { get; private set; }

        public bool IsLoading
        {
            get { return _isLoading; }
            private set { SetProperty(ref _isLoading, value); }
        }
    }
}
