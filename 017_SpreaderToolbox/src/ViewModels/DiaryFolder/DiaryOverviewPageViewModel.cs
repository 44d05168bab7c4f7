/*
 * Drives a page that lists the diaries of the currently locked machine profile as carousel items,
 * and lets the user sort, search, delete and open them. Once the base class hands over the
 * acquired profile, OnProfileAcquired refreshes the active diary for the spreader's serial number
 * and loads that profile's items. It then fills DiaryItems and reapplies the stored sort on the
 * main thread. Every Clear, Add or Remove on DiaryItems passes through HandleDiaryItemsChanged,
 * which refreshes the count properties and the active-diary marker. The chosen sort is a
 * three-slot flag array that is persisted through the property service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Input;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Models;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.DiaryModels;
using SpreaderToolbox.Models.UI.CustomListItems;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Spreading;
using SpreaderToolbox.Spreading.Models;
using SpreaderToolbox.Synchronization.Locking;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Services.EasyMix;
using SpreaderToolbox.Services.Features;
using SpreaderToolbox.Synchronization;
using System.Collections.Specialized;

namespace SpreaderToolbox.ViewModels.DiaryFolder
{
    public class DiaryOverviewPageViewModel : BaseMachineProfileLockViewModel
    {
        private readonly IDiaryStateService diaryStateService;
        private readonly IDiaryService diaryService;
        private readonly IEasyMixService easyMixService;
        private readonly IFeatureService featureService;
        private readonly IActiveDiaryService activeDiaryService;
        private readonly IMainThread mainThread;

        /// <summary>
        /// Selects slot 1, sorting by LastUsed with the most recent first. It is used whenever the
        /// stored filter is missing or has no slot set.
        /// </summary>
        private static readonly bool[] ORDER_OPTIONS_DEFAULT = new[] { false, true, false };

        private UserSetting _userSetting;

        private int _currentIndex;
        private bool _navigating;
        private bool _specialBarVisible;
        private bool sortBoxIsVisible;
        private bool[] _orderOptions;
        private bool searchFieldIsVisible;
        private String searchInputField;
        private ObservableCollection<DiaryCarouselItem> diaryItems;

        public bool isAutoAnimationRunning { get; set; }
        public bool isUserInteractionRunning { get; set; }

        public DiaryOverviewPageViewModel(IPageDialogService pageDialogService, IPropertyService propertyService, INavigationStackService navigationStackService, IDiaryStateService diaryStateService, IMachineProfileRepository machineProfileRepository, IMainThread mainThread, IActiveDiaryService activeDiaryService, IDiaryService diaryService, ILockManager lockManager, IEasyMixService easyMixService, IReportService reportService, IFeatureService featureService, ILoggerFactory loggerFactory)
            : base(pageDialogService, navigationStackService, machineProfileRepository, propertyService, lockManager, reportService)
        {
            PageTitle = AppResources.MyDiaries;
            this.diaryStateService = diaryStateService;
            this.easyMixService = easyMixService;
            this.featureService = featureService;
            this.mainThread = mainThread;

            this.activeDiaryService = activeDiaryService;

            this.diaryService = diaryService;

            this.LeftImageCommand = new AsyncRelayCommand(this.Cancel);
            this.deleteDiaryCommand = new RelayCommand(this.DeleteDiary);

            this.ItemTappedCommand = new AsyncRelayCommand(this.ItemTapped);

            this.DiaryItems = new ObservableCollection<DiaryCarouselItem>();
            DiaryItems.CollectionChanged += HandleDiaryItemsChanged;

            // The state service is reset each time this view model is built, so a diary opened
            // from this page is set up fresh through InitializeDiaryState.
            if (diaryStateService != null)
            {
                diaryStateService.CleanDiaryState();
            }

            OrderOptions = propertyService.LoadDiaryFilter();
            // A stored array with no true slot, for example {false,false,false}, is replaced with
            // the default, so a sort is always selected when the list loads.
            if (OrderOptions == null || !OrderOptions.Any(option => option))
            {
                OrderOptions = ORDER_OPTIONS_DEFAULT;
            }

            // This subscription is removed again in OnRemovedFromViewStack, together with the
            // CollectionChanged handler.
            activeDiaryService.ActiveDiaryChanged += UpdateActiveDiary;
        }

        /// <summary>
        /// Runs once for the Clear and once for each Add in UpdateDiaryItems, so bindings see
        /// itemCount drop to 0 and then rise item by item.
        /// </summary>
        private void HandleDiaryItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(itemCount));
            RaisePropertyChanged(nameof(itemsAvailable));

            UpdateActiveDiary();
        }

        /// <summary>
        /// Items whose DiaryId equals the active diary's take its State. Every other item is set to
        /// OFF, and so is every item when no diary is active or an item has no DiaryModel.
        /// </summary>
        private void UpdateActiveDiary()
        {
            ActiveDiaryModel automatedDiary = this.activeDiaryService.ActiveDiary;
            foreach (DiaryCarouselItem item in DiaryItems)
            {
                if (automatedDiary != null &&
                    item.DiaryModel != null &&
                    string.Equals(item.DiaryModel.DiaryId, automatedDiary.DiaryId)
                   )
                {
                    item.ArgusXtItem.ArgusXtState = automatedDiary.State;
                }
                else
                {
                    item.ArgusXtItem.ArgusXtState = ArgusXtState.OFF;
                }
            }
        }

        /// <summary>
        /// The lock is released straight away, and the profile is then used only for its serial
        /// number and its id.
        /// </summary>
        protected override async Task OnProfileAcquired(MachineProfile profile)
        {
            ReleaseProfileLock();

            await this.activeDiaryService.UpdateCurrentDiary(profile.spreader.serialNumber);

            // Keeps only diaries whose machine profile id equals the acquired profile's id,
            // ordered by CreatedAt with the newest first.
            var items = await diaryStateService
                .ConvertDiaryListToCarouselList(false, true)
                .Where(item => item.DiaryModel.MachineProfile.Id.Equals(profile.id))
                .OrderByDescending(item => item.DiaryModel.CreatedAt)
                .ToListAsync();
            // The bound collection is changed on the main thread. The reorder runs after the fill,
            // so it sorts the freshly loaded items with the stored option.
            mainThread.BeginInvokeOnMainThread(() =>
            {
                UpdateDiaryItems(items);
                this.OrderTappedCommand.Execute(this.GetCurrentActiveOrderOptionIndex());
            });
        }

        /// <summary>
        /// Replaces the contents rather than the collection instance, so the CollectionChanged
        /// subscription made in the constructor stays attached. The collection is also the lock
        /// object used by DeleteDiary.
        /// </summary>
        private void UpdateDiaryItems(IEnumerable<DiaryCarouselItem> items)
        {
            lock (DiaryItems)
            {
                this.DiaryItems.Clear();
                foreach (var item in items)
                {
                    this.DiaryItems.Add(item);
                }
            }
        }

        public ObservableCollection<DiaryCarouselItem> DiaryItems
        {
            get => this.diaryItems;
            set
            {
                this.SetProperty(ref diaryItems, value);
            }
        }

        public ICommand panPositionChangedCommand { get; }
        public ICommand removeCurrentItemCommand { get; }
        public ICommand goToLastCommand { get; }

        public ICommand LeftImageCommand { get; set; }
        public ICommand deleteDiaryCommand { get; set; }
        public ICommand ItemTappedCommand { get; set; }

        public bool SortBoxIsVisible
        {
            get => this.sortBoxIsVisible;
            set
            {
                this.SetProperty(ref sortBoxIsVisible, value);
            }
        }

        public bool[] OrderOptions
        {
            get => this._orderOptions;
            set
            {
                this.SetProperty(ref _orderOptions, value);
            }
        }

        public bool SearchFieldIsVisible
        {
            get => this.searchFieldIsVisible;
            set
            {
                this.SetProperty(ref searchFieldIsVisible, value);
            }
        }

        public String SearchInputField
        {
            get => this.searchInputField;
            set
            {
                this.SetProperty(ref searchInputField, value);
                // Each non-null assignment starts a new search. An empty string matches any diary
                // whose searched text is set, because Contains with an empty string returns true.
                if (value != null)
                {
                    this.HandleInputSearch(value);
                }
            }
        }

        /// <summary>
        /// A new command is built on each read, and each run flips the sort box visibility.
        /// </summary>
        public ICommand RightImageCommand => new RelayCommand(() =>
        {
            this.SortBoxIsVisible = !SortBoxIsVisible;
        });

        public ICommand SearchFieldTappedCommand => new RelayCommand(() =>
        {
            this.SearchFieldIsVisible = !SearchFieldIsVisible;
        });

        /// <summary>
        /// The index must be 0 to 2, because the array write throws for any other value. Exactly
        /// one flag ends up true: 0 sorts by CreatedAt newest first, 1 by LastUsed most recent
        /// first, and 2 by MaterialName ascending.
        /// </summary>
        public ICommand OrderTappedCommand => new AsyncRelayCommand<int>(async (index) =>
        {
            var options = new bool[3];
            options[index] = true;
            OrderOptions = options;
            switch (index)
            {
                case 0:
                    // Each sort reorders the existing collection in place, so the
                    // CollectionChanged handler keeps itemCount, itemsAvailable and active-state
                    // updates in step with later Clear/Add/Remove calls.
                    UpdateDiaryItems(DiaryItems.OrderByDescending(item => item.DiaryModel.CreatedAt).ToList());
                    break;
                case 1:
                    UpdateDiaryItems(DiaryItems.OrderByDescending(item => item.DiaryModel.LastUsed).ToList());
                    break;
                case 2:
                    UpdateDiaryItems(DiaryItems.OrderBy(item => item.DiaryModel.MaterialName).ToList());
                    break;
            }
            // Saved after sorting so that the next LoadDiaryFilter in the constructor restores
            // this choice.
            await PropertyService.StoreDiaryFilter(OrderOptions);
        });

        public ICommand NewDiaryCommand => new AsyncRelayCommand(() =>
        {
            return this.NavigateTo("MaterialChooserPage");
        });

        public int currentIndex
        {
            get => _currentIndex;
            set
            {
                this.SetProperty(ref _currentIndex, value);
            }
        }

        /// <summary>
        /// Computed with no setter, so the change notifications for both this and itemsAvailable
        /// come from HandleDiaryItemsChanged.
        /// </summary>
        public int itemCount => DiaryItems.Count;

        public bool itemsAvailable => DiaryItems.Any();

        public bool navigating
        {
            get => _navigating;
            set
            {
                this.SetProperty(ref _navigating, value);
            }
        }

        public string PageTitle { get; }

        public bool specialBarVisible
        {
            get => _specialBarVisible;
            set
            {
                this.SetProperty(ref _specialBarVisible, value);
            }
        }

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont();

        public ImageSource RightImageSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_liste.png");
        public ImageSource DeleteSource => ImageSource.FromResource("SpreaderToolbox.Resources.ButtonIcons.icon_button_loeschen.png");

        private async Task SetCurrentSpreadProcess(DiaryCarouselItem currentDiary)

        {
            if (string.IsNullOrWhiteSpace(CurrentMachineProfile?.spreader?.serialNumber))
            {
                await this.Alert(AppResources.DisplayAlertError, AppResources.SpreadSettingPageNoMachineNumber, AppResources.DisplayAlertOk).ConfigureAwait(false);
                return;
            }
        }

        /// <summary>
        /// Shows the dialog through the main thread, and a null cancelButton falls back to the OK
        /// text.
        /// </summary>
        private Task Alert(string title, string message, string cancelButton = null) => this.mainThread.InvokeOnMainThreadAsync(() =>
           this.pageDialogService.DisplayAlertAsync(title, message,
               cancelButton ?? AppResources.DisplayAlertOk));

        /// <summary>
        /// Being async void, it returns to the setter before the query finishes, and the results
        /// replace the list only when the query completes. Matching is case-insensitive because
        /// both the input and each field are lowercased.
        /// </summary>
        private async void HandleInputSearch(string input)
        {
            // Unlike OnProfileAcquired, this query is not filtered by machine profile up front.
            // The profile check applies to every text match, so only diaries of the current
            // machine are listed.
            var items = await diaryStateService
                .ConvertDiaryListToCarouselList(false, true)
                .Where(item => item != null &&
                    ((item.DiaryModel.TestDescription?.ToLowerInvariant().Contains(input.ToLowerInvariant()) == true ||
                    item.DiaryModel.MaterialSearchName?.ToLowerInvariant().Contains(input.ToLowerInvariant()) == true ||
                    item.DiaryModel.MaterialType.ToLowerInvariant().Contains(input.ToLowerInvariant()) == true) &&
                    item.DiaryModel?.MachineProfile?.Id?.Equals(CurrentMachineProfile.id) == true))
                .ToListAsync();
            UpdateDiaryItems(items);

            // The search results are sorted by the current option, so with {false,false,true} the
            // matches appear ordered by MaterialName.
            this.OrderTappedCommand.Execute(this.GetCurrentActiveOrderOptionIndex());
        }

        /// <summary>
        /// Unhooks both handlers added in the constructor before the base cleanup runs.
        /// </summary>
        public override void OnRemovedFromViewStack()
        {
            this.activeDiaryService.ActiveDiaryChanged -= UpdateActiveDiary;
            DiaryItems.CollectionChanged -= HandleDiaryItemsChanged;
            base.OnRemovedFromViewStack();
        }

        private async Task Cancel()     // abort (back button)
        {
            await NavigateHome();
        }

        /// <summary>
        /// currentIndex is the carousel position. ElementAtOrDefault yields null when it is out of
        /// range, for example on an empty list, and in that case nothing is deleted.
        /// </summary>
        private void DeleteDiary()  // Delete button
        {
            var item = DiaryItems.ElementAtOrDefault(currentIndex);
            if (item == null)
            {
                return;
            }
            // The diary is marked as deleted through the service, and only then is it dropped from
            // the list. The Remove triggers HandleDiaryItemsChanged, which refreshes the counts
            // and active markers.
            Diary diary = diaryService.GetDiary(item.DiaryModel.DiaryId);
            diaryService.MarkAsDeleted(diary);
            lock (DiaryItems)
            {
                DiaryItems?.Remove(item);
            }
            this.specialBarVisible = false;     // Set SpezialMenu invisible
        }

        /// <summary>
        /// Opens the diary at currentIndex by loading it from the service and initializing the
        /// diary state from it. A favorite with EasyMix components leads to the EasyMix overview,
        /// with existing_diary added to the navigation parameters. Any other diary goes to the
        /// spread settings page.
        /// </summary>
        private async Task ItemTapped()
        {
            DiaryModel currentModel = DiaryItems?[currentIndex]?.DiaryModel;

            Diary diary = diaryService.GetDiary(currentModel.DiaryId);
            await diaryStateService.InitializeDiaryState(diary);
            if (diary?.materialFavorite?.easyMixComponents != null)
            {
                this.diaryStateService.InitializeEasymix(diary.materialFavorite.appFilterElement, true);
                this.easyMixService.FillEasyMixItemList(this.diaryStateService.easymixState);
                parameters.Add("existing_diary", true);
                await NavigateTo("EasyMixOverviewPage");
            }
            else
            {
                await NavigateTo("SpreadSettingPage");
            }
        }

        /// <summary>
        /// Pairs each flag with its position and returns the first true position, so
        /// {false,true,false} gives 1. If every flag is false, FirstOrDefault gives 0.
        /// </summary>
        private int GetCurrentActiveOrderOptionIndex()
        {
            return this.OrderOptions.Select((selected, index) => new
            {
                selected,
                index
            }).Where(x => x.selected).Select(x => x.index).FirstOrDefault();
        }
    }
}
