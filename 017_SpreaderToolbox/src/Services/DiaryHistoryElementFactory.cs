/*
 * Turns a Diary into the list of history cards shown in the spreader settings history, each card
 * holding a table of icon-labelled rows. Create fills one shared list: first one card per mobile
 * test kit entry, then at most one card for the initial spread setting. Each adding step catches
 * its own exceptions, logs them and appends an error card in place of the failed content. The
 * cards it already appended stay in the list. Every card's rows come from CreateCellSpecItems,
 * which builds the spread setting row and, when present, anomaly, funnel-test and date rows.
 * Origin strings such as "easycheck", "trichter" and "anomaly" choose the title, icon and which
 * rows appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Table;
using Selviria.SelmeRo.BasicCalculation.Public;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies.Anomaly;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.Models.UI;
using SpreaderToolbox.Resx;
using Xamarin.Forms;

namespace SpreaderToolbox.Services
{
    public class DiaryHistoryElementFactory : IDiaryHistoryElementFactory
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Small row icons are tinted with this color, while header icons pass no color; both kinds
        /// use the same icon font and size.
        /// </summary>
        private static readonly Color ICON_COLOR = Colors.FontPrimary;
        
        private const double ICON_SIZE = 32;

        private const string ICON_FONT = "myspreader_iconfont";

        public DiaryHistoryElementFactory(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger(this);
        }
        
        /// <summary>
        /// Returns a new list on every call; with no test kits and no initial setting it is empty,
        /// and failures surface as error cards rather than exceptions.
        /// </summary>
        public IEnumerable<SettingHistoryElement> Create(Diary diary, Func<SettingHistoryElement, global::System.Threading.Tasks.Task> onItemTapped)
        {
            var historyElements = new List<SettingHistoryElement>();

            // This order puts the test kit cards (newest first) ahead of the initial setting card
            // in the result.
            AddSettingsItemsForMobileTestKits(historyElements, diary, onItemTapped);
            AddSettingsItemForInitialSpreadSettings(historyElements, diary, onItemTapped);
            
            return historyElements;
        }

        /// <summary>
        /// Builds a single card from the most recent test whose origin is "argusxt"; ties on
        /// CreatedAt keep the first one met in OrderByDescending's stable order.
        /// </summary>
        private void AddArgusXtHistoryElementIfAvailable(IList<SettingHistoryElement> elements, Diary diary, Func<SettingHistoryElement, global::System.Threading.Tasks.Task> onItemTapped)
        {
            try
            {
                if (diary.mobileTestKitTests == null)
                {
                    return;
                }

                var element = diary.mobileTestKitTests
                    .Where(h => h.Origin == "argusxt")
                    .OrderByDescending(h => h.CreatedAt)
                    .FirstOrDefault();

                if (element != null)
                {
                    // No funnel text is passed, so this card has only the setting row and the date
                    // row.
                    var cellItems = CreateCellSpecItems(element.CreatedAt, diary, element.SpreadSetting.normalSpreading,
                                                        string.Empty, "argusxt");
                    
                    elements.Add(new ArgusXtSettingHistoryElement(cellItems, onItemTapped)
                    {
                        SettingName = AppResources.ArgusXTHistoryElement,
                        Origin = "argusxt",
                        ImageSource = HeaderIcon(MySpreaderIcons.ARGUSXT)
                    });
                }
            }
            catch (Exception exception)
            {
                _logger.LogError($"Error : {DateTime.Now} || Error occured in {MethodBase.GetCurrentMethod().DeclaringType}, {MethodBase.GetCurrentMethod().Name} " +
                                 $"|| Error-Message: {exception.Message} || Stacktrace: {exception.StackTrace}");

                // The error card has no rows, no tap handler and an empty id, so it only shows the
                // message and icon.
                elements.Add(new SettingHistoryElement(new List<Row<CellSpecGridItemViewModel>>(), null, string.Empty)
                {
                    SettingName = AppResources.ArgusXt_Errors_HistoryDataCouldNotBeLoaded,
                    ImageSource = HeaderIcon(MySpreaderIcons.ARGUSXT)
                });
            }
        }

        /// <summary>
        /// Adds at most one card; a missing initial setting adds nothing and is not treated as an
        /// error.
        /// </summary>
        private void AddSettingsItemForInitialSpreadSettings(IList<SettingHistoryElement> elements, Diary diary, Func<SettingHistoryElement, global::System.Threading.Tasks.Task> onItemTapped)
        {
            try
            {
                if (diary.initialSpreadSetting == null)
                {
                    return;
                }

                // The null-conditional keeps a missing spreaderType from throwing; it then
                // compares as false and the generic settings title is used.
                var title = diary.initialSpreadSetting.spreaderType?.Equals("easymix") == true 
                            ? AppResources.Easymix
                            : AppResources.Settings;

                // Only the image is taken from here; the title was chosen above and the funnel
                // text for "setting" is empty.
                var info = InfoForHistoryElement("setting");

                var cellItems = CreateCellSpecItems(diary.initialSpreadSetting.createdAt, diary, diary.initialSpreadSetting.normalSpreading,
                                                    info.trichterText, "setting");

                elements.Add(new InitialSpreadSettingHistoryElement(cellItems, onItemTapped)
                {
                    SettingName = title, 
                    Origin = "setting",
                    ImageSource = info.imageSource
                });
            }
            catch (Exception exception)
            {
                _logger.LogError($"Error : {DateTime.Now} || Error occured in {MethodBase.GetCurrentMethod().DeclaringType}, {MethodBase.GetCurrentMethod().Name} " +
                                 $"|| Error-Message: {exception.Message} || Stacktrace: {exception.StackTrace}");

                elements.Add(new SettingHistoryElement(new List<Row<CellSpecGridItemViewModel>>(), null, string.Empty)
                {
                    SettingName = AppResources.Errors_InitialSpreadSettings_HistoryDataCouldNotBeLoaded,
                    ImageSource = HeaderIcon(MySpreaderIcons.EQUIPMENT)
                });
            }
        }

        /// <summary>
        /// Adds one card per test, newest first, skipping those with a blank origin or origin
        /// "argusxt" or "anomaly".
        /// </summary>
        private void AddSettingsItemsForMobileTestKits(List<SettingHistoryElement> elements, Diary diary, Func<SettingHistoryElement, global::System.Threading.Tasks.Task> onItemTapped)
        {
            try
            {
                if (diary.mobileTestKitTests == null)
                {
                    return;
                }

                foreach (var element in diary.mobileTestKitTests.OrderByDescending(h => h.CreatedAt))
                {
                    // A blank origin would fall to the default case of InfoForHistoryElement and
                    // produce a card with no icon or title, so such entries are skipped.
                    if (string.IsNullOrWhiteSpace(element.Origin) || element.Origin == "argusxt" || element.Origin == "anomaly")
                    {
                        continue;
                    }

                    // The test is passed along so that "easycheck" and "trichter" entries can
                    // compute their funnel text from its measured values.
                    var info = InfoForHistoryElement(element.Origin, element);
                    var cellItems = CreateCellSpecItems(element.CreatedAt, diary, element.SpreadSetting.normalSpreading, info.trichterText,
                                                        element.Origin, element.AnomalyValues);

                    // Unlike the other cards, this one carries the test's id, which the tap
                    // handler can use to find the entry again.
                    elements.Add(new SettingHistoryElement(cellItems, onItemTapped, element.id)
                    {
                        SettingName = info.title, 
                        Origin = element.Origin,
                        ImageSource = info.imageSource
                    });
                }
            }
            catch (Exception exception)
            {
                _logger.LogError($"Error : {DateTime.Now} || Error occured in {MethodBase.GetCurrentMethod().DeclaringType}, {MethodBase.GetCurrentMethod().Name} " +
                                 $"|| Error-Message: {exception.Message} || Stacktrace: {exception.StackTrace}");

                // An exception part-way through the loop keeps the cards already added and appends
                // this error card after them.
                elements.Add(new SettingHistoryElement(new List<Row<CellSpecGridItemViewModel>>(), null, string.Empty)
                {
                    SettingName = AppResources.Errors_MobileTestKit_HistoryDataCouldNotBeLoaded
                });
            }
        }

        /// <summary>
        /// Maps an origin to its header icon, card title and funnel text; only "easycheck" and
        /// "trichter" compute funnel text, and an unknown origin gives a null image and empty
        /// strings.
        /// </summary>
        private static (ImageSource imageSource, string title, string trichterText) InfoForHistoryElement(string origin, HistoryElement historyElement = null)
        {
            switch (origin)
            {
                case "easycheck":
                    return (imageSource: HeaderIcon(MySpreaderIcons.EASYCHECK), title: AppResources.Easycheck,
                            trichterText: GetTrichterText(historyElement));
                case "trichter":
                    return (imageSource: HeaderIcon(MySpreaderIcons.MOBILE_CHECK), title: AppResources.MobileTestKit,
                            trichterText: GetTrichterText(historyElement));
                case "setting":
                    return (imageSource: HeaderIcon(MySpreaderIcons.EQUIPMENT), title: AppResources.Settings,
                            trichterText: string.Empty);
                case "abdrehprobe":
                    return (imageSource: HeaderIcon(MySpreaderIcons.EQUIPMENT), title: AppResources.SpreadSettingPagePageTitleAbdreh,
                            trichterText: string.Empty);
                case "easymix":
                    return (imageSource: HeaderIcon(MySpreaderIcons.FERTILIZER), title: AppResources.Easymix,
                        trichterText: string.Empty);
                case "anomaly":
                    // The title depends only on whether lane-based anomaly values exist; otherwise
                    // the reference-based title is used, also when historyElement is null.
                    return (imageSource: HeaderIcon(MySpreaderIcons.ANOMALY),
                            title: historyElement?.AnomalyValues?.anomalyByLane != null ? AppResources.ArgusXt_AnomalyByLaneTitle : AppResources.ArgusXt_AnomalyByReferenceTitle,
                            trichterText: string.Empty);
                default:
                    return (null, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Builds a line of per-distance medians, e.g. four trichter groups with medians 10, 12,
        /// 14, 16 give "|10.0| - 12.0 - 14.0 - 16.0".
        /// </summary>
        private static string GetTrichterText(HistoryElement historyElement)
        {
            var text = string.Empty;
            var devisor = 1.0;

            // Easycheck values are divided by 10 before formatting, so a median of 25 is shown as
            // 2.5; other origins keep the raw value.
            if (historyElement.Origin.Equals("easycheck", StringComparison.OrdinalIgnoreCase))
            {
                devisor = 10;
            }

            // Groups the measured values by distance and sorts the groups by distance, so the
            // first entry in the text is the group with the smallest distance.
            var elements = historyElement.MobileTestkitValues?.GroupBy(x => x?.distance).OrderBy(x => x?.Key).ToList();

            if (elements == null)
            {
                return text;
            }

            for (var i = 0; i < elements.Count(); i++)
            {
                var element = elements.ElementAt(i);

                // Asks Statistic.Percentile for the 0.5 quantile of the group, giving each value
                // weight 1 and counting a null value as 0.
                var value = element != null
                    ? Statistic.Percentile(element, v => v?.value ?? 0, _ => 1, new[] { 0.5 })?[0.5] / devisor
                    : null;

                // The first median is framed in bars, and the second and third are each followed
                // by " - ".
                if (i == 0)
                {
                    text = $"|{value:F1}| - ";
                }
                else if (i < 3)
                {
                    text += $"{value:F1} - ";
                }
                else
                {
                    text += $"{value:F1}";
                }
            }

            return text;
        }

        /// <summary>
        /// Rows come out in a fixed order: setting values, then anomaly rows, then the funnel-test
        /// row, then the date row; each row after the first is added only when its input is
        /// present.
        /// </summary>
        private static IList<Row<CellSpecGridItemViewModel>> CreateCellSpecItems(DateTime? date, Diary diary, NormalSpreading spreadSetting, string trichterText, string origin, AnomalyValues anomalyValues = null)
        {
            var cellItems = new List<Row<CellSpecGridItemViewModel>>();

            var settingRow = CreateValueRow(diary, spreadSetting, origin);

            cellItems.Add(settingRow);
            
            // Anomaly rows are added only when the origin is exactly "anomaly", so anomaly values
            // attached to other origins are ignored.
            if (anomalyValues != null && "anomaly".Equals(origin, global::System.StringComparison.Ordinal))
            {
                cellItems.AddRange(CreateValueRowsForAnomaly(anomalyValues));
            }

            if (!string.IsNullOrWhiteSpace(trichterText))
            {
                var trichterElementIcon = SmallIcon(MySpreaderIcons.MOBILE_CHECK);
                var trichterTestkitItem = new Row<CellSpecGridItemViewModel>(new[] { new CellSpecGridItemViewModel(trichterText, trichterElementIcon) });
                cellItems.Add(trichterTestkitItem);
            }

            if (date != null)
            {
                var icon = SmallIcon(MySpreaderIcons.HISTORY);
                var spreadDateItem = new Row<CellSpecGridItemViewModel>(new[]
                {
                    new CellSpecGridItemViewModel(date.Value.ToString("g", global::System.Globalization.CultureInfo.CurrentUICulture), icon)
                });

                cellItems.Add(spreadDateItem);
            }

            return cellItems;
        }

        /// <summary>
        /// Yields one row for lane-based anomalies, or two rows for reference-based ones; when both
        /// are set, only the lane-based values are used, and with neither it returns an empty list.
        /// </summary>
        private static List<Row<CellSpecGridItemViewModel>> CreateValueRowsForAnomaly(AnomalyValues anomalyValues)
        {
            var result = new List<Row<CellSpecGridItemViewModel>>();

            if (anomalyValues.anomalyByLane != null)
            {
                var anomalyByLane = anomalyValues.anomalyByLane;

                var lastAnomalyRow = new Row<CellSpecGridItemViewModel>(new[]
                {
                    new CellSpecGridItemViewModel(SpreadingVectorToString(anomalyByLane.delta), SmallIcon(MySpreaderIcons.ARGUSXT)),
                    new CellSpecGridItemViewModel(anomalyValues.counter.ToString(), SmallIcon(MySpreaderIcons.COUNTER))
                });

                result.Add(lastAnomalyRow);
            }
            else if (anomalyValues.anomalyByReference != null)
            {
                var anomalyByReference = anomalyValues.anomalyByReference;

                // The reference type's own Translate text labels the optimisation kind.
                var optimizationTypeRow = new Row<CellSpecGridItemViewModel>(new[]
                {
                    new CellSpecGridItemViewModel(anomalyByReference.spreadingReferenceType.Translate(), SmallIcon(MySpreaderIcons.OPTIMIZE))
                });

                result.Add(optimizationTypeRow);

                var parameterRow = new Row<CellSpecGridItemViewModel>(new[]
                {
                    new CellSpecGridItemViewModel(anomalyByReference.toleranceRadius.ToString("F1"), SmallIcon(MySpreaderIcons.TOLERANCE_RANGE)),
                    new CellSpecGridItemViewModel(anomalyByReference.distanceFromReference.ToString("F1"), SmallIcon(MySpreaderIcons.DINSTANCE_REFERENCE)),
                    new CellSpecGridItemViewModel(anomalyValues.counter.ToString(), SmallIcon(MySpreaderIcons.COUNTER))
                });

                result.Add(parameterRow);
            }

            return result;
        }

        /// <summary>
        /// Builds the single row of spread setting values; missing numeric values are shown as 0,
        /// missing arm values as "-".
        /// </summary>
        private static Row<CellSpecGridItemViewModel> CreateValueRow(Diary diary, NormalSpreading spreadSetting, string origin)
        {
            var cellItems = new List<CellSpecGridItemViewModel>();
            // Lowercasing lets the "ts" check below match any casing of the machine type; a
            // missing profile gives an empty string, which counts as no drop point.
            var machineType = diary.machineProfile?.spreader?.settingsMachineType?.ToLower() ?? string.Empty;
            // Argus cards and machines with an Argus twin configuration also show the throwing
            // angle cell.
            var isArgus = origin == "argusxt" || origin == "anomaly" || diary.machineProfile?.spreader?.configuration?.argusTwin == true;
            
            // Drop point and lane width exclude each other: a type containing "ts" shows the drop
            // point, every other type shows the short/long arm pair.
            var hasDropPoint = machineType.Contains("ts");
            var hasLaneWidth = !machineType.Contains("ts");

            var discSpeed = spreadSetting.discSpeed ?? 0;
            cellItems.Add(new CellSpecGridItemViewModel(discSpeed.ToString(), SmallIcon(MySpreaderIcons.SPREAD_DISC_SPEED)));

            if (hasDropPoint)
            {
                var dropPoint = spreadSetting.dropPoint ?? 0;
                cellItems.Add(new CellSpecGridItemViewModel(dropPoint.ToString(), SmallIcon(MySpreaderIcons.EINLEITSYSTEM)));
            }

            if (isArgus)
            {
                var argusAngle = spreadSetting.argusAngle ?? 0;
                cellItems.Add(new CellSpecGridItemViewModel(argusAngle.ToString(), SmallIcon(MySpreaderIcons.WURFWINKEL)));
            }

            if (hasLaneWidth)
            {
                var shortArm = spreadSetting.vnShort?.ToString() ?? "-";
                var longArm = spreadSetting.vnLong?.ToString() ?? "-";
                // For example vnShort 4 and missing vnLong give "4 / -".
                var armsValue = $"{shortArm} / {longArm}";
                cellItems.Add(new CellSpecGridItemViewModel(armsValue, SmallIcon(MySpreaderIcons.SHOVEL_POSITION)));
            }

            return new Row<CellSpecGridItemViewModel>(cellItems.ToArray());
        }

        private static ImageSource HeaderIcon(string glyph)
        {
            return glyph.ToIconFont(ICON_FONT, null, ICON_SIZE);
        }

        private static ImageSource SmallIcon(string glyph)
        {
            return glyph.ToIconFont(ICON_FONT, ICON_COLOR, ICON_SIZE);
        }

        /// <summary>
        /// Formats angle and width with one decimal and their units, e.g. angle 2.25 and width 0.5
        /// give "2.3" or "2.2" (rounding per .NET) followed by the degree unit, then "0.5" and the
        /// meter unit.
        /// </summary>
        private static string SpreadingVectorToString(SpreadingVector vector)
        {
            var angle = vector.angle.ToString("F1");
            var width = vector.width.ToString("F1");
            return $"{angle}{AppResources.UnitDegree} {width}{AppResources.UnitMeter}";
        }
    }
}
