/*
 * Shows the diaries of the currently selected machine profile as a carousel, lets the user search
 * them and sort them by creation date, last use or material name, and opens online monitoring for
 * the diary in view. The sort choice is a three-slot flag array persisted through propertyService,
 * and the first true slot picks the ordering. Loading, searching and returning to a loaded page
 * all end by executing SortFilterTappedCommand with that slot. Opening monitoring makes the shown
 * diary the active one and stamps its last use before navigating.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Nito.AsyncEx;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.UI.CustomListItems;
using SpreaderToolbox.Resources;
using SpreaderToolbox.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SpreaderToolbox.ViewModels.MonitoringFolder
{
    public class ChooseMonitoringPageViewModel : BaseViewModel
    {
        private readonly IPropertyService propertyService;
        private readonly IProfileService profileService;
        private readonly IDiaryStateService diaryStateService;
        private readonly IDiaryService diaryService;
        private readonly IGlobalStateService globalStateService;

        private bool sortBoxIsVisible;
        private bool[] filterOptions;
        private bool searchFieldIsVisible;
        private int startIndex;
        private string searchInputField;
        private ObservableCollection<DiaryCarouselItem> diaryItems;

        public ChooseMonitoringPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IPropertyService propertyService,
            IProfileService profileService,
            IDiaryStateService diaryStateService,
            IDiaryService diaryService,
            IGlobalStateService globalStateService)
            : base(navigationService, pageDialogService, navigationStackService)
        {
            this.propertyService = propertyService;
            this.profileService = profileService;
            this.diaryStateService = diaryStateService;
            this.diaryService = diaryService;
            this.globalStateService = globalStateService;

            // Without a stored filter, the second slot is set, which means sorting by last use.
            FilterOptions = propertyService.LoadDiaryFilter() ?? new bool[] { false, true, false };
            // Loading runs fire-and-forget, so DiaryItems stays null until it completes;
            // OnNavigatedTo checks for that before re-sorting.
            LoadDiaries().Ignore();
        }

        public ObservableCollection<DiaryCarouselItem> DiaryItems
        {
            get => diaryItems;
            set => SetProperty(ref diaryItems, value);
        }

        public string PageTitle => AppResources.MonitoringText;

        public bool SortBoxIsVisible
        {
            get => sortBoxIsVisible;
            set => SetProperty(ref sortBoxIsVisible, value);
        }

        public int CurrentIndex { get; set; }

        public int StartIndex
        {
            get => startIndex;
            set => SetProperty(ref startIndex, value);
        }

        public bool[] FilterOptions
        {
            get => filterOptions;
            set => SetProperty(ref filterOptions, value);
        }

        public bool SearchFieldIsVisible
        {
            get => searchFieldIsVisible;
            set => SetProperty(ref searchFieldIsVisible, value);
        }

        public string SearchInputField
        {
            get => searchInputField;
            set
            {
                SetProperty(ref searchInputField, value);
                // Null skips the search. An empty string matches every diary of the profile, since
                // Contains with an empty string is true.
                if (value is not null)
                {
                    HandleInputSearch(value).Ignore();
                }
            }
        }

        public ImageSource LeftImageSource => NamedResource.Icon("icon_arrow_back");

        public ImageSource RightImageSource => NamedResource.Icon("icon_liste");

        public ImageSource OnlineMonitoringImageSource => NamedResource.ButtonIcon("icon_querverteilungsueberpruefung");

        /// <summary>
        /// Each of these expression-bodied commands creates a new Command instance every time the
        /// property is read.
        /// </summary>
        public Command LeftImageCommand => new(() => NavigateBack().Ignore());

        public Command RightImageCommand => new(() => SortBoxIsVisible = !SortBoxIsVisible);

        public Command OpenOnlineMonitoringCommand => new(async () =>
        {
            // CurrentIndex follows the carousel position; an empty list or a position outside it
            // shows an error alert instead of navigating.
            if (CurrentIndex >= DiaryItems.Count || CurrentIndex < 0)
            {
                await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertError, AppResources.ArgusXTonlineNoDiaryMessage, AppResources.DisplayAlertOk).ConfigureAwait(false);
                return;
            }

            var item = DiaryItems[CurrentIndex];
            if (item?.Diary == null)
            {
                await NavigateHome().ConfigureAwait(false);
                return;
            }

            // Only a change of the active diary is stored and announced through
            // RaiseActiveDiaryChanged, so reopening the same diary triggers no listeners.
            if (!propertyService.LoadDiary().Equals(item.Diary.id, StringComparison.Ordinal))
            {
                await propertyService.StoreDiary(item.Diary.id);
                globalStateService.RaiseActiveDiaryChanged();
            }

            // Stamping lastUsage moves this diary to the front the next time the list is sorted by
            // last use.
            item.Diary.lastUsage = DateTime.Now;
            diaryService.UpdateDiary(item.Diary);
            diaryStateService.LoadAndRefresh();
            NavigateTo("OnlineMonitoringStatusPage").Ignore();
        });

        public Command<int> SortFilterTappedCommand => new(index =>
        {
            // -1 is what IndexOf returns when no slot is set; the last-use option is then switched
            // on and applied.
            if (index == -1)
            {
                FilterOptions[1] = true;
                index = 1;
            }
            else if (FilterOptions.Count(x => x) > 1)
            {
                // With more than one slot set, a new array replaces the flags in which only the
                // tapped slot can be set, to the inverse of its old value. With exactly one slot
                // set, the flags stay unchanged.
                var filter = new[] { false, false, false };
                filter[index] = !FilterOptions[index];
                FilterOptions = filter;
            }

            // 0 orders newest-created first, 1 most recently used first, and 2 by material name
            // ascending. Any other index leaves the order as it is but still stores the flags.
            switch (index)
            {
                case 0:
                    DiaryItems = new ObservableCollection<DiaryCarouselItem>(DiaryItems.OrderByDescending(x => x.Diary.createdAt).ToList());
                    break;
                case 1:
                    DiaryItems = new ObservableCollection<DiaryCarouselItem>(DiaryItems.OrderByDescending(x => x.Diary.lastUsage).ToList());
                    break;
                case 2:
                    DiaryItems = new ObservableCollection<DiaryCarouselItem>(DiaryItems.OrderBy(x => x.Diary.materialFavorite.appFilterElement.name).ToList());
                    break;
            }

            // The constructor restores this array on the next visit.
            propertyService.StoreDiaryFilter(FilterOptions);
        });

        public Command SearchFieldTappedCommand => new(() => SearchFieldIsVisible = !SearchFieldIsVisible);

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            if (DiaryItems != null)
            {
                // IndexOf from Xamarin.Forms.Internals gives the first true slot, or -1 if none,
                // so the stored sort is reapplied when returning to the page.
                SortFilterTappedCommand.Execute(FilterOptions.IndexOf(x => x));
            }

            StartIndex = CurrentIndex;
            StartIndex = 0;
        }

        private async Task HandleInputSearch(string input)
        {
            // The selected profile is looked up again on every search from the value
            // propertyService.LoadProfiles returns.
            var selectedMachineProfile = await profileService.GetOneById(propertyService.LoadProfiles());
            // A diary matches when its test description, material search name or material type
            // contains the input case-insensitively, e.g. "ab" matches "xABy", and it belongs to
            // the selected profile. The null-conditional chain drops items whose parts are
            // missing.
            DiaryItems = new ObservableCollection<DiaryCarouselItem>(diaryStateService?.ConvertDiaryListToCarouselList()?.Where(x => (x?.Diary?.testDescription?.ToLowerInvariant().Contains(input.ToLowerInvariant()) == true ||
            x?.Diary?.materialFavorite?.appFilterElement?.searchName?.ToLowerInvariant().Contains(input.ToLowerInvariant()) == true ||
            x?.Diary?.materialFavorite?.appFilterElement?.materialType?.ToLowerInvariant().Contains(input.ToLowerInvariant()) == true) && x?.Diary?.machineProfile?.id?.Equals(selectedMachineProfile.id) == true).ToList());
            SortFilterTappedCommand.Execute(FilterOptions.IndexOf(x => x));
        }

        private async Task LoadDiaries()
        {
            var selectedMachineProfile = await profileService.GetOneById(propertyService.LoadProfiles());
            DiaryItems = new ObservableCollection<DiaryCarouselItem>();
            // The list is first filled newest-created first, then the sort command reorders it by
            // the stored choice.
            foreach (DiaryCarouselItem item in diaryStateService.ConvertDiaryListToCarouselList()
                .Where(x => x.Diary.machineProfile.id.Equals(selectedMachineProfile.id)).OrderByDescending(x => x.Diary.createdAt))
            {
                DiaryItems.Add(item);
            }

            SortFilterTappedCommand.Execute(FilterOptions.IndexOf(x => x));
        }
    }
}
