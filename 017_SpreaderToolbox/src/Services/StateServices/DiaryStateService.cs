/*
 * Holds the app's current diary, easymix and easycheck state, and works out which discs and
 * working widths the user may pick for the selected material and spreader. InitializeDiaryState
 * creates a DiaryState and then runs disc filtering followed by working-width filtering, with
 * _loadUp set so neither step shows alerts during that first load. SetDisc and SetMaterialFavorite
 * route through DiaryStatePropertyChanged: a new disc recomputes the working widths, and a new
 * easy-mix favorite can start the easymix state. Easymix edits go through the easy-mix service,
 * with a callback that refills the mix components, followed by a pre-calculation. A full
 * calculation also rewrites the diary's initial spread setting. Failures are logged and shown as
 * alerts posted to the main thread rather than rethrown.
 */
using ILogger = Microsoft.Extensions.Logging.ILogger;
using AutoMapper;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using Prism.Mvvm;
using Prism.Services;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Exceptions;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.Models.DiaryModels;
using SpreaderToolbox.Models.Intern.EasyCheckModels;
using SpreaderToolbox.Models.State;
using SpreaderToolbox.Models.UI.CustomListItems;
using SpreaderToolbox.Models.UI.DisplayElements;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.EasyMix;
using SpreaderToolbox.Services.System;
using Xamarin.Forms;
using SpreaderToolbox.Core.Extensions;
using System;
using System.Threading.Tasks;
using SpreaderToolbox.Models.Intern.EnhancedCommonTypes;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;
using System.ComponentModel;
using Microsoft.Extensions.Logging;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.SpreadTestCalculation.Public;
using Unit_Conversion.DependencyServices.ServiceInterfaces;
using Unit_Conversion.Enums;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using LiteDB;
using Nito.AsyncEx;

namespace SpreaderToolbox.Services.StateServices
{
    /// <summary>
    /// Derives from BindableBase so that SetProperty raises change notifications when any of the
    /// three state properties is replaced as a whole.
    /// </summary>
    public class DiaryStateService : BindableBase, IDiaryStateService
    {
        /// <summary>
        /// These are the default limits for mix favorites when the disc type does not parse to a
        /// Discs value. GetWorkingWidthsForMachineProfile converts them to feet for non-metric
        /// profiles.
        /// </summary>
        public const double WORKING_WIDTH_MAX_METERS = 100;
        public const double WORKING_WIDTH_MIN_METERS = 0;
        /// <summary>
        /// This is the fallback list of metric working widths, used when none of the profile's own
        /// widths fall inside the disc limits.
        /// </summary>
        public static readonly ImmutableList<double> AVAILABLE_WORKING_WIDTHS_METERS = ImmutableList.Create(15.0, 16, 18, 20, 21, 24, 27, 28, 30, 32, 33, 36);
        /// <summary>
        /// This is the imperial counterpart of the metric fallback list, used with limits already
        /// converted to feet.
        /// </summary>
        public static readonly ImmutableList<double> AVAILABLE_WORKING_WIDTHS_FEET = ImmutableList.Create(50.0, 60, 70, 80, 90, 100, 110, 120);

        private readonly IPageDialogService pageDialogService;
        private readonly IDiaryService diaryService;
        private readonly IImageFactory imageFactory;
        private readonly IMachineTypeModelService machineTypeModelService;
        private readonly IPropertyService propertyService;
        private readonly IEasyMixService easyMixService;
        private readonly IMaterialFavoriteService materialFavoriteService;
        private readonly ILookupService lookupService;
        private readonly IUnitConverterService unitConverterService;
        private readonly IMapper _mapper;
        private readonly ILogger logger;

        private DiaryState _diaryState;
        private EasymixState _easymixState;
        private EasycheckState _easycheckState;
        /// <summary>
        /// It is true only while InitializeDiaryState runs its two loads. While set, the "no
        /// settings for disc" alert is suppressed, and so are the fallback width list and the
        /// warning in GetWwFromAppFilter.
        /// </summary>
        private bool _loadUp = false;
        /// <summary>
        /// It is set the first time the working-width warning is posted and is never reset in this
        /// class, so that warning appears at most once per service instance.
        /// </summary>
        private bool dialogActive = false;

        public DiaryStateService(
            IPageDialogService pageDialogService,
            IDiaryService diaryService,
            IImageFactory imageFactory,
            IMachineTypeModelService machineTypeModelService,
            IPropertyService propertyService,
            IEasyMixService easyMixService,
            IMaterialFavoriteService materialFavoriteService,
            ILookupService lookupService,
            IWorkingWidthLookUpService workingWidthLookUpService,
            IUnitConverterService unitConverterService,
            IMapper mapper,
            ILoggerFactory loggerFactory
            )
        {
            this.pageDialogService = pageDialogService;
            this.diaryService = diaryService;
            this.imageFactory = imageFactory;
            this.machineTypeModelService = machineTypeModelService;
            this.propertyService = propertyService;
            this.easyMixService = easyMixService;
            this.materialFavoriteService = materialFavoriteService;
            this.lookupService = lookupService;
            this.unitConverterService = unitConverterService;
            this._mapper = mapper;
            this.logger = loggerFactory.CreateLogger<DiaryStateService>(this);

            // The task is not awaited. The constructor returns at once, and the lookup data is
            // only set once the fetch completes. workingWidthLookUpService is used only here and
            // is not kept in a field.
            Task.Run(async () =>
            {
                this.lookupService.SetLookupData(await workingWidthLookUpService.GetWorkingWidthLookUpObjects());
            });
        }

        public DiaryState diaryState { get => _diaryState; set => SetProperty(ref _diaryState, value); }
        public EasymixState easymixState { get => _easymixState; set => SetProperty(ref _easymixState, value); }
        public EasycheckState easycheckState { get => _easycheckState; set => SetProperty(ref _easycheckState, value); }

        /// <summary>
        /// An existing easycheck state is kept and extended rather than replaced. Each non-null kit
        /// value is added under its column and row, with a null col or row becoming 0; for example
        /// col null and row 3 becomes position (0, 3).
        /// </summary>
        public void InitializeEasyCheckState(List<MobileTestKitValues> mobileTestKitValues = null)
        {
            if (easycheckState == null)
            {
                easycheckState = new EasycheckState();
            }

            if (mobileTestKitValues != null)
            {
                foreach (var mtk in mobileTestKitValues)
                {
                    if (mtk != null)
                    {
                        easycheckState?.mattCoverage?.Add(new MattPosition() { col = mtk.col.GetValueOrDefault(), row = mtk.row.GetValueOrDefault() }, mtk.value);
                    }
                }
            }
        }

        public void ClearEasyCheckState()
        {
            this.easycheckState = null;
        }

        /// <summary>
        /// This does nothing when a state already exists, so earlier selections survive a second
        /// call. Discs are loaded before working widths because the disc step may auto-select a
        /// disc, and the width step reads diaryState.disc.
        /// </summary>
        public async Task InitializeDiaryState(Diary d)
        {
            if (diaryState == null)
            {
                diaryState = new DiaryState(d);
                _loadUp = true;
                await GetDataWithAppFilter().ConfigureAwait(true);
                await GetWwFromAppFilter().ConfigureAwait(true);
                _loadUp = false;
            }
        }

        public void CleanDiaryState()
        {
            diaryState = null;
        }

        /// <summary>
        /// A null or empty id takes the create path; otherwise the diary is updated. In both cases
        /// the diary returned by the service replaces the one in the state, so later calls work on
        /// the service's result.
        /// </summary>
        public void CreateDiary()
        {
            if (string.IsNullOrEmpty(diaryState.diary.id))
            {
                this.diaryState.diary = diaryService.CreateDiary(diaryState.diary);
            }
            else
            {
                this.diaryState.diary = diaryService.UpdateDiary(diaryState.diary);
            }
        }

        /// <summary>
        /// Unlike CreateDiary, this discards the service's return value, so diaryState is left as
        /// it was.
        /// </summary>
        public void UpdateDiary(Diary d)
        {
            if (d == null)
            {
                throw new ArgumentNullException("diarystate can't be null at this point ensure that it is correct initialized");
            }
            diaryService.UpdateDiary(d);
        }

        /// <summary>
        /// All diaries are loaded first. Diaries without an app filter element on their favorite,
        /// without a spreader, or without an initial spread setting are skipped. Items are yielded
        /// one at a time as each material image finishes loading.
        /// </summary>
        public async IAsyncEnumerable<DiaryCarouselItem> ConvertDiaryListToCarouselList(bool isSelectable = false, bool isRecentInfoVisible = true, bool isDetailsVisible = false)
        {
            var diaryList = diaryService.GetDiaries().ToList();

            foreach (var d in diaryList)
            {
                if (d?.materialFavorite?.appFilterElement != null && d?.machineProfile?.spreader != null && d?.initialSpreadSetting != null)
                {
                    var materialImage = await imageFactory.LoadMaterialImageAsync(d.materialFavorite.appFilterElement.imageName);
                    // Confidential profiles always get the same embedded image instead of the
                    // image for their machine type.
                    var spreaderImage = d?.machineProfile?.confidential == true
                        ? ImageSource.FromResource("SpreaderToolbox.Resources.Streuer.zats_small_proto.png")
                        : this.imageFactory.GetImageSource(d.machineProfile.spreader.machineType, ImageFactory.ImageSize.IMGSMALL);

                    yield return new DiaryCarouselItem(this._mapper.Map<DiaryModel>(d), spreaderImage, materialImage)
                    {
                        IsSelectable = isSelectable,
                        IsRecentInfoVisible = isRecentInfoVisible,
                        IsShowDetailsVisible = isDetailsVisible,
                    };
                }
            }
        }

        /// <summary>
        /// This runs the same two loads as InitializeDiaryState but without _loadUp. The alerts,
        /// the fallback width list and the warning can therefore all appear here.
        /// </summary>
        public async Task InitializeDataForDiary()
        {
            await GetDataWithAppFilter().ConfigureAwait(true);
            await GetWwFromAppFilter().ConfigureAwait(true);
        }

        /// <summary>
        /// Builds the list of discs to offer. It ends up as those discs of the spreader's machine
        /// type set whose type was allowed, in the order of that set. Without an app filter element
        /// the list is empty.
        /// </summary>
        private async Task GetDataWithAppFilter()
        {
            List<Disc> availableDiscs = new List<Disc>();

            AppFilterElement appFilter = this.diaryState.materialFavorite?.appFilterElement;

            if (appFilter != null)
            {
                List<string> discs = new List<string>();
                // The machine type set is looked up from the profile's spreader, so a profile with
                // a spreader is needed whenever an app filter exists.
                SpreaderToolbox.Models.Intern.EnhancedCommonTypes.MachineTypeSetEnhanced machineTypeSet = await this.machineTypeModelService.GetMachineTypeSet(this.diaryState.profile.spreader.machineType).ConfigureAwait(true);


                // A mix favorite allows every disc type fitted to the spreader, without consulting
                // the spread setting filter elements.
                if (this.diaryState.materialFavorite.appFilterElement.appFilterMixComponents != null)
                {
                    discs = this.diaryState.profile?.spreader?.discs?.Select(x => x.type)?.ToList();
                }
                else
                {
                    if (appFilter.spreadSettingFilterElements != null)
                    {
                        discs.AddRange(appFilter.spreadSettingFilterElements.Select(s => s?.DiscType));
                    }

                    // The current disc is cleared when its type is not named by any filter
                    // element. This check runs before the equipment filter below. SetDisc(null)
                    // does not recompute working widths, because DiaryStatePropertyChanged only
                    // does that for a non-null disc.
                    if (this.diaryState.disc?.type != null)
                    {
                        if (!discs.Contains(this.diaryState.disc.type))
                        {
                            SetDisc(null);
                        }
                    }

                    // Example: filter element types [A, B, A] on a spreader fitted with [A, C]
                    // give [A, A] after this line and [A] after Distinct.
                    discs = discs.Where(x => this.IsMachineEquippedWithDiscType(x)).ToList();
                    discs = discs.Distinct().ToList();
                }

                if (machineTypeSet?.discs != null)
                {
                    foreach (var disc in machineTypeSet.discs)
                    {
                        if (discs.Contains(disc.type))
                        {
                            availableDiscs.Add(disc);
                        }
                    }
                }
            }

            this.diaryState.discs = availableDiscs;

            // The alert is posted to the main thread and not awaited, so loading continues while
            // it is shown.
            if ((this.diaryState.discs == null || !this.diaryState.discs.Any()) && !this._loadUp)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.DiaryNoSettingsForDisc, AppResources.DisplayAlertOk).ConfigureAwait(true);
                });
            }

            // Exactly one candidate is selected automatically. Through SetDisc this also
            // recomputes the working widths. With zero or several candidates the current selection
            // is left unchanged.
            if (this.diaryState.discs.Count == 1)
            {
                SetDisc(this.diaryState.discs.FirstOrDefault());
            }
        }

        /// <summary>
        /// Publishes the working widths for the current disc. A single width is also selected;
        /// otherwise the list is published without changing the current selection.
        /// </summary>
        private async Task GetWwFromAppFilter()
        {
            AppFilterElement appFilterElement = this.diaryState.materialFavorite?.appFilterElement;
            var itemList = GetWorkingWidthElementsFromAppFilterElement(appFilterElement, this.diaryState.disc, this.diaryState.diary.machineProfile);

            if (itemList.Count == 1)
            {
                diaryState.WorkingWidthElements = itemList;
                diaryState.WorkingWidthElement = itemList.FirstOrDefault();
            }
            else
            {
                // When no width qualifies outside the initial load, every distinct width from the
                // filter elements for this disc is offered instead, and the warning is shown once.
                if (itemList.Count == 0 && !this._loadUp)
                {
                    var spreadElements = GetWorkingWidthsFromSpreadSettingFilterElements(appFilterElement?.spreadSettingFilterElements, this.diaryState.diary.machineProfile.unitType, this.diaryState.disc.type);

                    foreach (var spreadSetting in spreadElements)
                    {
                        itemList.Add(new DoubleDisplayElement()
                        {
                            Value = spreadSetting
                        });
                    }

                    if (!dialogActive)
                    {
                        dialogActive = true;
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await pageDialogService.DisplayAlertAsync(AppResources.EasyMixWarning, AppResources.StreuvorgangDiscWorkingWidthWarning, AppResources.DisplayAlertOk).ConfigureAwait(true);
                        });
                    }
                }

                // The list is replaced without picking a width, so the user has to choose one from
                // several entries or from the fallback.
                diaryState.WorkingWidthElements = itemList;
            }
        }

        /// <summary>
        /// Returns display elements sorted by value. Mix favorites get the profile widths that lie
        /// within limits derived from the disc type. Other favorites get widths from the lookup
        /// cache, plus the maximum width when the profile asks for it. A null element yields an
        /// empty list.
        /// </summary>
        internal List<IDisplayElement> GetWorkingWidthElementsFromAppFilterElement(AppFilterElement element, Disc disc, MachineProfile machineProfile)
        {
            List<double> wwList = new List<double>();
            List<IDisplayElement> itemList = new List<IDisplayElement>();

            if (element != null)
            {
                if (element.appFilterMixComponents != null)
                {
                    //SK Mix
                    double acWeite50 = element.acWeite50.HasValue ? element.acWeite50.Value : 10;
                    if (Double.IsNaN(acWeite50))
                    {
                        acWeite50 = 10;
                    }

                    double workingWidthMaxLimit = WORKING_WIDTH_MAX_METERS;
                    double workingWidthMinLimit = WORKING_WIDTH_MIN_METERS;

                    // The disc type is normalised before a case-insensitive parse: "M Auto" loses
                    // "Auto" and its spaces and becomes "M", which parses to Discs.M. An
                    // unparsable type keeps the 0–100 m limits.
                    if (global::System.Enum.TryParse<Discs>(disc.type.Replace("Auto", string.Empty).Replace(" ", string.Empty), true, out Discs discTs))
                    {
                        workingWidthMaxLimit = this.GetWorkingWidthMaxLimitForDiscType(discTs, acWeite50);
                        workingWidthMinLimit = this.GetWorkingWidthMinLimitForDiscType(discTs);
                    }

                    wwList = this.GetWorkingWidthsForMachineProfile(machineProfile, workingWidthMinLimit, workingWidthMaxLimit);
                }
                else
                {
                    wwList = this.GetWorkingWidthsFromCache(element.spreadSettingFilterElements, machineProfile.workingWidths, machineProfile.unitType, disc.type);

                    // The maximum width is added only when it is not already in the list, compared
                    // by exact double equality. Sorting at the end puts it in its place among the
                    // others.
                    if (machineProfile.UseMaxWorkingWidth)
                    {
                        double maxWorkingWidth = this.GetMaxWorkingWidthFromSpreadSettingFilterElements(element.spreadSettingFilterElements, machineProfile.unitType, disc.type);

                        if (!wwList.Any(x => x == maxWorkingWidth))
                        {
                            itemList.Add(new DoubleDisplayElement()
                            {
                                Value = maxWorkingWidth
                            });
                        }
                    }
                }
            }

            foreach (var elem in wwList)
            {
                itemList.Add(new DoubleDisplayElement()
                {
                    Value = elem
                });
            }

            // Both the cached widths and the optional maximum are added unsorted, so this single
            // sort orders the combined list.
            itemList = itemList.OrderBy(x => x.Value).ToList();
            return itemList;
        }

        /// <summary>
        /// The mix throwing width is converted to the given disc type through
        /// SkThrowingWidthCalculation, and the spread limit for that result is returned as the
        /// upper bound in meters.
        /// </summary>
        private double GetWorkingWidthMaxLimitForDiscType(Discs discTs, double workingWidthSk)
        {
            var acWeite = SkThrowingWidthCalculation.ToDisc(discTs, 900, workingWidthSk);

            return TsSpreadLimits.GetSpreadLimit(discTs, acWeite);
        }

        /// <summary>
        /// These are lower bounds in meters per disc type. Disc types not listed keep 0, which
        /// means no lower bound.
        /// </summary>
        private double GetWorkingWidthMinLimitForDiscType(Discs discTs)
        {
            double workingWidthMinLimit = 0;
            switch (discTs)
            {
                case Discs.COMPACT:
                case Discs.CLASSIC:
                    workingWidthMinLimit = 15;
                    break;
                case Discs.MG:
                    workingWidthMinLimit = 18;
                    break;
                case Discs.M:
                    workingWidthMinLimit = 21;
                    break;
                case Discs.ONE:
                case Discs.NG:
                    workingWidthMinLimit = 24;
                    break;
            }
            return workingWidthMinLimit;
        }

        /// <summary>
        /// The limits arrive in meters. Any unit type other than "Metric", compared
        /// case-insensitively, is treated as imperial, and the limits are converted to feet to
        /// match the profile's widths.
        /// </summary>
        internal List<double> GetWorkingWidthsForMachineProfile(MachineProfile profile, double limitMin, double limitMax)
        {
            if (profile.unitType.Equals(MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase))
                return GetWorkingWidthsForMachineProfileMetric(profile, limitMin, limitMax);
            else
                return GetWorkingWidthsForMachineProfileImperial(profile, unitConverterService.ConvertMetersToFeet(limitMin), unitConverterService.ConvertMetersToFeet(limitMax));
        }

        /// <summary>
        /// Both limits are inclusive. Example: profile widths [12, 40] with limits 18–36 leave
        /// nothing, so the fallback gives [18, 20, 21, 24, 27, 28, 30, 32, 33, 36].
        /// </summary>
        internal List<double> GetWorkingWidthsForMachineProfileMetric(MachineProfile profile, double limitMin, double limitMax)
        {
            var workingWidthList = profile.workingWidths.Where(x => x >= limitMin && x <= limitMax).ToList();

            if (workingWidthList != null && !workingWidthList.Any())
            {
                workingWidthList = AVAILABLE_WORKING_WIDTHS_METERS.Where(x => x >= limitMin && x <= limitMax).ToList();
            }
            return workingWidthList;
        }

        /// <summary>
        /// This follows the same rule as the metric variant, with limits in feet and the feet
        /// fallback list.
        /// </summary>
        internal List<double> GetWorkingWidthsForMachineProfileImperial(MachineProfile profile, double limitMin, double limitMax)
        {
            var workingWidthList = profile.workingWidths.Where(x => x >= limitMin && x <= limitMax).ToList();

            if (workingWidthList != null && !workingWidthList.Any())
            {
                workingWidthList = AVAILABLE_WORKING_WIDTHS_FEET.Where(x => x >= limitMin && x <= limitMax).ToList();
            }
            return workingWidthList;
        }

        /// <summary>
        /// The lookup service pairs widths with filter elements. Only pairs whose element disc type
        /// matches case-insensitively are kept, and their widths are returned in ascending order.
        /// Duplicates are not removed, and any exception from the lookup results in an empty list.
        /// </summary>
        internal List<double> GetWorkingWidthsFromCache(List<SpreadSettingFilterElement> spreadSettingFilterElements, List<double> workingWidths, string unitType, string discType)
        {
            var workingWidthList = new List<double>();

            var dic = new List<KeyValuePair<double, SpreadSettingFilterElement>>();

            try
            {
                dic = lookupService.GetDbRefObjects(spreadSettingFilterElements, workingWidths, unitType).ToList();
                dic = dic.Where(x => x.Value.DiscType.Equals(discType, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            catch (Exception e)
            {
                string msg = e.Message;
            }

            if (dic.Count() > 0)
            {
                workingWidthList = dic
                .Select(x => x.Key)
                .OrderBy(x => x).Select(x => x)
                .ToList();
            }
            return workingWidthList;
        }

        /// <summary>
        /// Uses the first filter element flagged as the maximum working width. Metric profiles read
        /// its meter width and others its foot width. A zero result is replaced by the meter width
        /// converted to feet and rounded up; for example 36 m gives about 118.11 ft, which becomes
        /// 119.
        /// </summary>
        internal double GetMaxWorkingWidthFromSpreadSettingFilterElements(
            List<SpreadSettingFilterElement> spreadSettingFilterElements,
            string unitType,
            string discType)
        {
            double? workingWidth = unitType.Equals(MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase) ?
                spreadSettingFilterElements
                    .Where(x => x.IsMaximumWorkingWidth.GetValueOrDefault())
                    .FirstOrDefault().WorkingWidthMeter.Value
                : spreadSettingFilterElements
                    .Where(x => x.IsMaximumWorkingWidth.GetValueOrDefault())
                    .FirstOrDefault().WorkingWidthFoot.Value;

            if (workingWidth == 0)
            {
                workingWidth = Math.Ceiling(unitConverterService.ConvertMetersToFeet(spreadSettingFilterElements
                    .Where(x => x.IsMaximumWorkingWidth.GetValueOrDefault())
                    .FirstOrDefault().WorkingWidthMeter.Value));
            }

            return workingWidth.Value;
        }

        /// <summary>
        /// Takes the distinct meter widths for the disc type in ascending order, with a missing
        /// width counting as 0. Only an "Imperial" unit type converts them, rounding up; for
        /// example 18 m gives about 59.06 ft, which becomes 60. Any other unit type leaves them in
        /// meters.
        /// </summary>
        internal List<double> GetWorkingWidthsFromSpreadSettingFilterElements(List<SpreadSettingFilterElement> spreadSettingFilterElements, string unitType, string discType)
        {
            var wwList = spreadSettingFilterElements
                        .Where(x => x?.DiscType?.Equals(discType, StringComparison.OrdinalIgnoreCase) == true)
                        .Select(s => s.WorkingWidthMeter.GetValueOrDefault()).Distinct()
                        .OrderBy(m => m)
                        .ToList();

            if (unitType.Equals(MeasurementSystem.Imperial.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                wwList = wwList?.Select(value => Math.Ceiling(this.unitConverterService.ConvertMetersToFeet(value))).ToList();
            }

            return wwList;
        }
        /// <summary>
        /// Adds the item and then only pre-calculates, so the diary's initial spread setting is
        /// left unchanged. A duplicate gets its own hint, while any other failure gets a generic
        /// error. Both are logged and neither is rethrown.
        /// </summary>
        public void AddEasyMixItem(AppFilterElement appFilterElement)
        {
            try
            {
                this.easyMixService.AddEasyMixItem(this.easymixState, appFilterElement, this.CallBack);

                this.CalculateAction(false);
            }
            catch (DuplicateItemException exc)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.DuplicateFertilizerMessage, AppResources.DisplayAlertOk);
                });
                this.logger.LogError(exc.Message);
            }
            catch (Exception exc)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertError, AppResources.AddFertilizerError, AppResources.DisplayAlertOk);
                });
                this.logger.LogError(exc.Message);
            }
        }

        /// <summary>
        /// Deletes the item and pre-calculates only. Any failure is shown as an alert and logged
        /// instead of being rethrown.
        /// </summary>
        public void DeleteEasyMixItem(AppFilterElement appFilterElement)
        {
            try
            {
                this.easyMixService.DeleteEasyMixItem(this.easymixState, appFilterElement, this.CallBack);

                this.CalculateAction(false);
            }
            catch (Exception exc)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertError, AppResources.DeleteFertilizerError, AppResources.DisplayAlertOk);
                });
                this.logger.LogError(exc.Message);
            }
        }

        /// <summary>
        /// A new delegate is created on every access. It reads easymixState when it is invoked, so
        /// it always refills the state that is current at that moment.
        /// </summary>
        private Action CallBack
        {
            get
            {
                return () =>
                {
                    this.easyMixService.FillMixComponent(this.easymixState);
                };
            }
        }

        /// <summary>
        /// The pre-calculation always runs. Passing true also replaces the diary's initial spread
        /// setting with the result of CalculateSpreadSetting, which runs the pre-calculation once
        /// more itself.
        /// </summary>
        private Action<bool> CalculateAction
        {
            get
            {
                return (fullCalculation) =>
                {
                    this.easyMixService.PreCalculateMixData(this.easymixState);

                    if (fullCalculation)
                    {
                        this.diaryState.diary.initialSpreadSetting = this.CalculateSpreadSetting();
                    }
                };
            }
        }

        /// <summary>
        /// Always replaces any existing easymix state. Without a master no calculation runs. With a
        /// master, the state is either post-initialised from the diary's initial disc and width, or
        /// only pre-calculated when withPostInit is false.
        /// </summary>
        public void InitializeEasymix(AppFilterElement master = null, bool withPostInit = true)
        {
            var userCountry = propertyService.LoadUserSetting().Country;

            this.easymixState = new EasymixState(master, userCountry);

            if (master != null)
            {
                if (withPostInit)
                {
                    // The stored width is in profile units, so non-metric profiles convert it to
                    // meters for the service; for example 60 ft gives about 18.29 m.
                    double workingWidth = this.diaryState.diary.machineProfile.unitType.Equals(MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase) ?
                        this.diaryState.diary.initialSpreadSetting.workingWidth.GetValueOrDefault() :
                        this.unitConverterService.ConvertFeetToMeters(this.diaryState.diary.initialSpreadSetting.workingWidth.GetValueOrDefault());

                    //make initial post calculation once
                    this.easyMixService.PostInitializeEasymix(this.easymixState, this.diaryState.diary.initialSpreadSetting.disc, workingWidth);
                }
                else
                {
                    this.easyMixService.PreCalculateMixData(this.easymixState);
                }
            }
        }

        public void ClearEasymixState()
        {
            this.easymixState = null;
        }

        /// <summary>
        /// Builds a spread setting from the current easymix state, disc, width and spread value,
        /// with the spread value defaulting to 0. Any exception shows an alert, is logged, and
        /// leaves the result null.
        /// </summary>
        public SpreadSetting CalculateSpreadSetting()
        {
            SpreadSetting spreadSetting = null;
            try
            {
                this.easyMixService.PreCalculateMixData(this.easymixState);

                // The resolved width is in the profile's units, so imperial profiles convert it
                // back to meters before the calculation.
                double workingWidthMeter = this.diaryState.ResolveWorkingWidth().GetValueOrDefault();

                var unitType = this.diaryState.diary.machineProfile.unitType;
                //Recalc back to metric metric-settings should be restored always
                if (unitType.Equals(Unit_Conversion.Enums.MeasurementSystem.Imperial.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    workingWidthMeter = this.unitConverterService.ConvertFeetToMeters(workingWidthMeter);
                }

                spreadSetting = this.easyMixService.CreateInitialSpreadSetting(
                    easymixState,
                    this.diaryState.disc,
                    workingWidthMeter,
                    this.diaryState.profile.spreader.settingsMachineType,
                    this.diaryState.spreadValue.HasValue ? diaryState.spreadValue.Value : 0
                    ); ;

                // The result stores the width in profile units, not the meters used for the
                // calculation, so it matches what the user selected.
                spreadSetting.workingWidth = this.diaryState.ResolveWorkingWidth();
                spreadSetting.createdAt = DateTime.Now;
                spreadSetting.alteredAt = DateTime.Now;
            }
            catch (Exception exc)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertError, AppResources.EasymixCalculationError, AppResources.DisplayAlertOk)
                .Ignore());
                this.logger.LogError(exc.Message);
            }

            return spreadSetting;
        }

        /// <summary>
        /// Without a favorite, a new one is created from the master with a fresh ObjectId, set on
        /// the state, saved, and then only pre-calculated. An existing favorite gets the master's
        /// filter element and a new last-usage time, is edited, and then fully recalculated, which
        /// rewrites the initial spread setting.
        /// </summary>
        public void SaveMaterialFavoriteForEasyMix()
        {
            if (diaryState.materialFavorite == null)
            {
                var mf = this.easymixState.Master.CreateFavorite(ObjectId.NewObjectId().ToString());

                this.SetMaterialFavorite(mf);
                this.materialFavoriteService.SaveMaterialFavorite(mf);

                this.CalculateAction(false);
            }
            else
            {
                this.diaryState.materialFavorite.appFilterElement = this.easymixState.Master;
                this.diaryState.materialFavorite.lastUsage = DateTime.Now;

                this.materialFavoriteService.EditMaterialFavorite(this.diaryState.materialFavorite);

                this.CalculateAction(true);
            }
        }

        /// <summary>
        /// Creates an empty DiaryState when none exists, then calls the change handler directly so
        /// that the easymix state can be started for an easy-mix favorite.
        /// </summary>
        public void SetMaterialFavorite(MaterialFavorite materialFavorite)
        {
            if (diaryState == null)
            {
                diaryState = new DiaryState();
            }

            diaryState.materialFavorite = materialFavorite;

            DiaryStatePropertyChanged(new PropertyChangedEventArgs(nameof(DiaryState.materialFavorite)));
        }

        /// <summary>
        /// Creates an empty DiaryState when none exists, then calls the change handler directly so
        /// that a non-null disc recomputes the working widths.
        /// </summary>
        public void SetDisc(Disc disc)
        {
            if (diaryState == null)
            {
                diaryState = new DiaryState();
            }

            diaryState.disc = disc;

            DiaryStatePropertyChanged(new PropertyChangedEventArgs(nameof(DiaryState.disc)));
        }

        private void DiaryStatePropertyChanged(PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(DiaryState.disc):
                    if (diaryState.disc != null)
                    {
                        // GetWwFromAppFilter has no await inside, so it runs to completion before
                        // this call returns even though the task is not awaited.
                        GetWwFromAppFilter();
                    }
                    break;
                case nameof(DiaryState.materialFavorite):
                    // The easymix state is only started when none exists and the new favorite is
                    // an easy mix. It is initialised without post-initialisation, which means a
                    // pre-calculation only.
                    if (this.easymixState == null)
                    {
                        if (this.diaryState.materialFavorite?.IsEasyMix() == true)
                        {
                            this.InitializeEasymix(this.diaryState.materialFavorite.appFilterElement, false);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns false rather than throwing when the profile, the spreader or its disc list is
        /// missing.
        /// </summary>
        private bool IsMachineEquippedWithDiscType(string x)
        {
            return this.diaryState.profile?.spreader?.discs?.Select(d => d.type)?.Contains(x) == true;
        }

        /// <summary>
        /// Shows the same hint as the empty-disc case in GetDataWithAppFilter. As an async void
        /// method, its callers can neither await it nor catch its exceptions.
        /// </summary>
        private async void ShowDiscWarningDialog()
        {
            await pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.DiaryNoSettingsForDisc, AppResources.DisplayAlertOk).ConfigureAwait(true);
        }
    }
}
