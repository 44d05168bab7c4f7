/*
 * Shows one diary's ArgusXT settings history. On navigation it reads the diary id, builds a header
 * row and groups the diary's "argusxt" entries by calendar day into expandable cards, newest day
 * first, and opens the first card. While the page is on the view stack, it listens for new history
 * elements from the synchronization service. Elements for the current diary are filtered the same
 * way and added to their day's card, or to a new card placed in date order. The subscription made
 * in the constructor is removed in OnRemovedFromViewStack.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Table;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Prism.Services;
using SpreaderToolbox.Core;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Synchronization;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.HistoryFolder.ArgusXTSpreadSettings
{
    public class ArgusXTSpreadSettingsPageViewModel : BaseViewModel
    {
        private readonly IHistoryElementSynchronizationService historyElementSynchronizationService;
        private readonly IDiaryService diaryService;
        private const int HEADER_ICON_SIZE = 32;
        public string PageTitle
        {
            get => pageTitle;
            set => SetProperty(ref pageTitle, value);
        }

        /// <summary>
        /// Each read of this property returns a new AsyncCommand instance.
        /// </summary>
        public ICommand LeftImageCommand => new AsyncCommand(NavigateBack);

        public ImageSource LeftImageSource =>
            Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons", null, 24d);

        /// <summary>
        /// Cards stay in descending Date order. Init builds them in that order, and the event
        /// handler inserts new cards at the position that keeps it.
        /// </summary>
        public ObservableCollection<ExpandableCardViewModel> Items { get; private set; } = new();

        public string EntriesDescription => AppResources.ArgusXTHistoryElementEntries.ToUpper(System.Globalization.CultureInfo.CurrentCulture);

        public IList<Row<CellSpecGridItemViewModel>> HeaderElements { get; private set; } = new List<Row<CellSpecGridItemViewModel>>();

        public const string DIARY_ID = "diary_id";
        private string currentDiaryId = string.Empty;
        private string pageTitle = string.Empty;
        private static readonly Color ICON_COLOR = Colors.FontPrimary;

        public ArgusXTSpreadSettingsPageViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IHistoryElementSynchronizationService historyElementSynchronizationService,
            IDiaryService diaryService,
            IReportService reportService) : base(pageDialogService, navigationStackService, reportService)
        {
            this.historyElementSynchronizationService = historyElementSynchronizationService;
            this.diaryService = diaryService;
            this.historyElementSynchronizationService.NewHistoryElementsReceived += OnNewHistoryElementsReceived;
        }

        public override void OnNavigatedTo(Prism.Navigation.INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The cast throws if the parameter holds a non-string value. The id is kept so later
            // events can be matched against it.
            currentDiaryId = (string)parameters[DIARY_ID];
            Init();
        }

        private void Init()
        {
            var diary = diaryService.GetDiary(currentDiaryId);
            // With no diary found, the title, header and card list keep their current values.
            if (diary is null)
            {
                return;
            }

            PageTitle = AppResources.History;
            InitHeaderElements(diary);

            // Entries without a creation time are skipped, and the origin match is case-sensitive.
            // Grouping uses only the date part, so entries at 08:15 and 17:40 on the same day
            // share one card.
            foreach (var group in
                diary.mobileTestKitTests.Where(
                    h => h.CreatedAt != null &&
                    string.Equals(h.Origin, "argusxt", StringComparison.InvariantCulture))
                    .GroupBy(h => h.CreatedAt!.Value.Date)
                    .OrderByDescending(i => i.Key))
            {
                // The group keys are distinct, so when Items starts empty the lookup finds nothing
                // and a new card is built with the group's elements.
                var card = GetOrCreateCard(group.Key, group.ToList());
                Items.Add(card);
            }

            RaisePropertyChanged(nameof(Items));
            // Only the newest day's card opens. If there are no entries, the null-conditional call
            // does nothing.
            Items.FirstOrDefault()?.ExpandCommand.Execute(null);
        }

        private void InitHeaderElements(Diary diary)
        {
            // The unit type is compared case-insensitively with the METRIC enum name. Any other
            // value, including a different unit system, gets the m/ft icon.
            var unitIcon = string.Equals(diary.machineProfile.unitType, Unit_Conversion.Enums.MeasurementSystem.METRIC.ToString(), StringComparison.OrdinalIgnoreCase) ? MySpreaderIcons.WORKING_WIDTH_M : MySpreaderIcons.WORKING_WIDTH_M_FT;
            // A missing width shows as 0. Invariant culture keeps the decimal point, so 18.5
            // displays as "18.5" in every locale.
            var workingWidth = diary.initialSpreadSetting.workingWidth ?? 0;

            // A single row of three cells: working width, spread volume (or "0" when null) and the
            // disc's public name.
            HeaderElements = new List<Row<CellSpecGridItemViewModel>>
            {
                new(new CellSpecGridItemViewModel(workingWidth.ToString(System.Globalization.CultureInfo.InvariantCulture), unitIcon.ToIconFont(
                        "myspreader_iconfont", ICON_COLOR, HEADER_ICON_SIZE)),
                    new CellSpecGridItemViewModel(diary.spreadVolumne?.ToString() ?? "0",
                        MySpreaderIcons.SPREAD_RATE.ToIconFont("myspreader_iconfont", ICON_COLOR, HEADER_ICON_SIZE)),
                    new CellSpecGridItemViewModel(diary.initialSpreadSetting.disc.publicName,
                        MySpreaderIcons.SPREAD_DISC.ToIconFont("myspreader_iconfont", ICON_COLOR, HEADER_ICON_SIZE)))
            };

            RaisePropertyChanged(nameof(HeaderElements));
        }

        public override void OnRemovedFromViewStack()
        {
            // Detaching the handler stops the service from calling into this view model after it
            // leaves the view stack.
            historyElementSynchronizationService.NewHistoryElementsReceived -= OnNewHistoryElementsReceived;
            base.OnRemovedFromViewStack();
        }

        private void OnNewHistoryElementsReceived(object sender, HistoryElementsAddedEventArgs e)
        {
            // Events for other diaries are ignored, using an ordinal comparison of the ids.
            if (!string.Equals(e.DiaryId, currentDiaryId, StringComparison.Ordinal))
            {
                return;
            }

            foreach (var element in e.HistoryElements)
            {
                // As in Init, only elements with a creation time and origin "argusxt" are shown.
                if (element.CreatedAt == null ||
                    !string.Equals(element.Origin, "argusxt", StringComparison.InvariantCulture))
                {
                    continue;
                }

                var card = GetOrCreateCard(element.CreatedAt.Value.Date);
                // A card created here for a new day is inserted so the newest day stays first.
                if (!Items.Contains(card))
                {
                    // TakeWhile counts the leading cards that are newer than the new one. For
                    // example, with cards for day 5 and day 3, a new day 4 card gets index 1 and
                    // lands between them.
                    Items.Insert(Items.TakeWhile(i => i.Date > card.Date).Count(), card);
                }
                // The element is added whether the card already existed or was just inserted. The
                // table places it directly below its header.
                card.Add( element);
            }
        }

        /// <summary>
        /// Returns the existing card for that day if there is one. Otherwise it returns a new card
        /// that is not yet in Items, and the caller must add it. The element list is used only when
        /// a new card is built.
        /// </summary>
        private ExpandableCardViewModel GetOrCreateCard(DateTime date, List<HistoryElement>? historyElements = null)
        {
            var card = Items.FirstOrDefault(i => i.Date.Equals(date.Date));
            return card ?? (new ExpandableCardViewModel(date, historyElements ?? new List<HistoryElement>()));
        }
    }
}
