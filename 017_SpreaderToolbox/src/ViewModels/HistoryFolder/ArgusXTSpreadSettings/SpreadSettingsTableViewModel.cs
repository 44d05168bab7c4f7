/*
 * Builds a four-column table of ArgusXT spread settings for one day. Row 0 is a header with a bold
 * time label and three icons for disc speed, drop point and Argus angle. Below it are element
 * rows, newest first, each with the time as HH:mm and the three normal-spreading values. Rows
 * added later go directly under the header, and the caller decides whether a change notification
 * is raised.
 */
using System.Collections.Generic;
using System.Linq;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Table;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using CommunityToolkit.Mvvm.ComponentModel;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Resx;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.HistoryFolder.ArgusXTSpreadSettings
{
    public class SpreadSettingsTableViewModel : ObservableObject, ITableGridViewModel
    {
        /// <summary>
        /// Index 0 always holds the header row, which is why Add inserts at index 1.
        /// </summary>
        List<Row<IItemViewModel>> tableItems = new List<Row<IItemViewModel>>();

        private const string EMPTY_DATETIME = "---";
        private const double ICON_SIZE = 32;
        private static readonly Color ICON_COLOR = Colors.FontPrimary;
        private static readonly ImageSource ARGUS_ANGLE_ICON = MySpreaderIcons
            .WURFWINKEL.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);
        private static readonly ImageSource DROP_POINT_ICON = MySpreaderIcons
            .EINLEITSYSTEM.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);
        private static readonly ImageSource DISC_SPEED_ICON = MySpreaderIcons
            .SPREAD_DISC_SPEED.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);

        public IItemCellsGenerator Generator { get; }

        /// <summary>
        /// Matches the four cells that both CreateHeader and CreateItem produce.
        /// </summary>
        public int ColumnCount => 4;

        public IReadOnlyCollection<Row<IItemViewModel>> TableItems
        {
            get => tableItems;
            set
            {
                // The given rows are copied into a new list, so later Add calls change this copy
                // and not the caller's collection.
                tableItems = new List<Row<IItemViewModel>>(value);
                OnPropertyChanged(nameof(TableItems));
            }
        }

        public SpreadSettingsTableViewModel(IList<HistoryElement> historyElements)
        {
            var tableItems = new List<Row<IItemViewModel>> { CreateHeader() };
            // Rows are sorted by the spread setting's own createdAt, not the element's CreatedAt.
            // A null createdAt compares lower than any value, so those rows end up last.
            tableItems.AddRange(historyElements.OrderByDescending(i => i.SpreadSetting.createdAt).Select(CreateItem).ToList());
            TableItems = tableItems;
            Generator = new DefaultItemCellsGenerator();
        }

        public void Add(HistoryElement historyElement, bool notify)
        {
            // The new row is not re-sorted. Position 1 is correct only if the element is newer
            // than every row already in the table.
            tableItems.Insert(1, CreateItem(historyElement));
            if (notify)
            {
                OnPropertyChanged(nameof(TableItems));
            }
        }

        private Row<IItemViewModel> CreateHeader() =>
            new Row<IItemViewModel>(new TableHeaderViewModel(AppResources.ArgusXTSpreadSettingsTime, fontAttributes: Xamarin.Forms.FontAttributes.Bold, textColor: Selviria.IoM.UIFramework.Colors.FontPrimary),
                new TableHeaderViewModel(DISC_SPEED_ICON),
                  new TableHeaderViewModel(DROP_POINT_ICON),
                       new TableHeaderViewModel(ARGUS_ANGLE_ICON));

        private Row<IItemViewModel> CreateItem(HistoryElement historyElement)
        {
            // A setting created at 14:05 shows as 14:05 in 24-hour form. A missing time shows as
            // "---".
            var date = historyElement.SpreadSetting.createdAt?.ToString("HH:mm") ?? EMPTY_DATETIME;
            // The three values are formatted with ToString() and no explicit culture.
            return new Row<IItemViewModel>(new TableItemViewModel(date, fontAttributes: Xamarin.Forms.FontAttributes.Bold, textColor: Selviria.IoM.UIFramework.Colors.FontPrimary),
                new TableItemViewModel(historyElement.SpreadSetting.normalSpreading.discSpeed.ToString()),
                   new TableItemViewModel(historyElement.SpreadSetting.normalSpreading.dropPoint.ToString()),
                     new TableItemViewModel(historyElement.SpreadSetting.normalSpreading.argusAngle.ToString()));
        }
    }
}
