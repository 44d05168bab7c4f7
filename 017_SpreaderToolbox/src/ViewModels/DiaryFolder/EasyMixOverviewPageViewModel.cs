/*
 * Shows an easy-mix result for the current diary and lets the user accept it, edit it or cancel.
 * The view model mirrors the shared easymixState held by IDiaryStateService. It copies that
 * state's drop points and mix components and works out slider widths, first in OnNavigatedTo and
 * again on each PropertyChanged raised by that state. The handler is attached in the constructor
 * and detached by Cancel and by a successful Next. vkValue starts at the diary's current drop
 * point, and Next stores a changed value in the diary before moving on to the spread setting page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.SelmeRo.CommonTypes.Public.Common.Easymix;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using LiteDB;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Input;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.State;
using SpreaderToolbox.Services.EasyMix;
using SpreaderToolbox.Services.System;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.DiaryFolder
{
    public class EasyMixOverviewPageViewModel : BaseViewModel
    {
        private readonly ILogger _logger;
        private readonly IDiaryService _diaryService;
        private readonly IDiaryStateService _diaryStateService;
        private readonly IEasyMixService easyMixService;
        private int _vkValue;
        private double _sliderWidth;
        private double _sliderBarWidth;
        private List<double> _dropPoints;
        private List<AppFilterMixComponent> appFilterMixComponents;

        #region Properties

        public string PageTitle => Resx.AppResources.Diary;

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont();
        public ImageSource RightImageSource => ImageSource.FromResource($"SpreaderToolbox.Resources.ButtonIcons.icon_edit.png");
        public ImageSource pikesSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_pikes.png");
        public ImageSource dropPointSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_einleitsystem.png");
        #endregion

        #region Icon Commands
        public ICommand LeftImageCommand { get; set; }
        public ICommand nextCommand { get; set; }
        public ICommand RightImageCommand { get; set; }

        /// <summary>
        /// Values are held to 0 through 60 before they are stored, so 75 becomes 60 and -5 becomes
        /// 0.
        /// </summary>
        public int vkValue
        {
            get => _vkValue;
            set
            {
                int minMaxValue = value > 60 ? 60 : (value < 0 ? 0 : value);
                SetProperty(ref _vkValue, minMaxValue);
            }
        }

        public List<double> dropPoints
        {
            get => _dropPoints;
            set => SetProperty(ref _dropPoints, value);
        }
        public List<AppFilterMixComponent> AppFilterMixComponents
        {
            get => appFilterMixComponents;
            set => SetProperty(ref appFilterMixComponents, value);
        }
        public double sliderWidth
        {
            get => _sliderWidth;
            set => SetProperty(ref _sliderWidth, value);
        }

        public double sliderBarWidth
        {
            get => _sliderBarWidth;
            set => SetProperty(ref _sliderBarWidth, value);
        }
        #endregion

        /// <summary>
        /// The handler attached here stays attached until Cancel or Next removes it. While it is
        /// attached, any change to easymixState, including changes made on EasyMixPage after Edit,
        /// refreshes this view model.
        /// </summary>
        public EasyMixOverviewPageViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IDiaryService diaryService,
            IDiaryStateService diaryStateService,
            IEasyMixService easyMixService,
            ILoggerFactory loggerFactory,
            IReportService reportService) : base(pageDialogService, navigationStackService, reportService)
        {
            _logger = loggerFactory.CreateLogger(this);
            _diaryService = diaryService;
            _diaryStateService = diaryStateService;
            this.easyMixService = easyMixService;
            _diaryStateService.easymixState.PropertyChanged += OnPropertyChanged;
            LeftImageCommand = new AsyncRelayCommand(Cancel);
            nextCommand = new AsyncRelayCommand(Next);
            RightImageCommand = new AsyncRelayCommand(Edit);

        }


        #region helpers
        public override void OnNavigatedTo(Prism.Navigation.INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The lists are replaced only when the state holds at least one entry, so an empty or
            // null state leaves the earlier values in place.
            if (_diaryStateService?.easymixState?.dropPoints?.Any() == true)
            {
                dropPoints = _diaryStateService.easymixState.dropPoints;
            }
            if (_diaryStateService?.easymixState?.Master?.appFilterMixComponents?.Any() == true)
            {
                AppFilterMixComponents = _diaryStateService.easymixState.Master?.appFilterMixComponents;
            }
            // Each `30 * Count ?? 0` term becomes 0 when any part of the chain is null. Three
            // components give 90 + 45 + 65 = 200, and sliderBarWidth becomes 180. With no
            // components the widths are 65 and 45.
            sliderWidth = (30 * _diaryStateService?.easymixState?.Master?.appFilterMixComponents?.Count ?? 0) + (15 * _diaryStateService?.easymixState?.Master?.appFilterMixComponents?.Count ?? 0) + 65;
            sliderBarWidth = sliderWidth - 20;
            if (_diaryStateService.diaryState?.diary != null)
            {
                // This uses the drop point of the diary's current spread setting, or 0 if there is
                // none, and the vkValue setter then clamps it.
                vkValue = SpreaderToolbox.Services.System.HelperService.GetActualSpreadSetting(_diaryStateService.diaryState.diary)?.normalSpreading?.dropPoint ?? 0;
            }
        }


        /// <summary>
        /// Diary, easymix and easy-check state are cleared only when the page was opened for an
        /// existing diary. Otherwise the state is kept when navigating back.
        /// </summary>
        private async Task Cancel()
        {
            _diaryStateService.easymixState.PropertyChanged -= OnPropertyChanged;
            if (parameters?.ContainsKey("existing_diary") == true)
            {
                _diaryStateService.CleanDiaryState();
                _diaryStateService.ClearEasymixState();
                _diaryStateService.ClearEasyCheckState();
            }
            await NavigateBack().ConfigureAwait(true);
        }

        /// <summary>
        /// Sets edit_mode in the navigation parameters. The item list is filled only when it is
        /// empty, so items already built for EasyMixPage are kept.
        /// </summary>
        private async Task Edit()
        {
            parameters = SpreaderToolbox.Services.System.NavigationParameterService
                        .AddOrUpdateParameter(parameters, "edit_mode", true);
            if(!_diaryStateService.easymixState.easyMixListItems.Any())
            {
                easyMixService.FillEasyMixItemList(_diaryStateService.easymixState);
            }
            await NavigateTo("EasyMixPage").ConfigureAwait(true);
        }

        private async Task Next()
        {
            // This warns when any computed drop point differs from vkValue by more than 4. For
            // example, points {20, 30} with vkValue 25 give |20 - 25| = 5, so the alert appears.
            // Choosing cancel leaves the diary unchanged and stays on this page.
            if (dropPoints?.Any(dropPoint => Math.Abs(dropPoint - vkValue) > 4) == true)
            {
                bool result = await pageDialogService.DisplayAlertAsync(Resx.AppResources.EasyMixWarning, Resx.AppResources.EasyMixWarningText, Resx.AppResources.EasyMixWarningContinue, Resx.AppResources.EasyMixWarningCancel);
                if (!result)
                {
                    return;
                }
            }
            // If EditAndCheckDropPoint throws, the handler stays attached and no navigation takes
            // place. The error is sent as a crash report and logged.
            try
            {
                EditAndCheckDropPoint(_diaryStateService.diaryState.diary);
                _diaryStateService.easymixState.PropertyChanged -= OnPropertyChanged;
                await NavigateTo("SpreadSettingPage");
            }
            catch (Exception ex)
            {
                ReportService.SendCrashReport(ex);
                _logger.LogError($"Error : {DateTime.Now} || Error occured in Next, EasyMixOverviewPageViewModel || Error-Message: {ex.Message} || Stacktrace: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// Returns the same diary it was given. The diary changes only when its current spread
        /// setting has a drop point that differs from vkValue.
        /// </summary>
        private Diary EditAndCheckDropPoint(Diary d)
        {
            if (d != null && SpreaderToolbox.Services.System.HelperService.GetActualSpreadSetting(d) is SpreadSetting ss && ss.normalSpreading?.dropPoint is not null && ss.normalSpreading.dropPoint != vkValue)
            {
                // The change is made on a clone, so the existing spread setting stays as it was.
                // The new value is stored as a new test entry instead.
                var m = Extensions.SpreadSettingExtensions.Clone(ss);
                m.normalSpreading.dropPoint = vkValue;
                // Creates the test list on first use, then adds an entry marked with origin
                // easymix. It holds a fresh ObjectId string and the changed spread setting, with
                // no test kit values.
                d.mobileTestKitTests ??= new();
                d.mobileTestKitTests.Add(new()
                {
                    MobileTestkitValues = null,
                    CreatedAt = DateTime.Now,
                    id = ObjectId.NewObjectId().ToString(),
                    Origin = "easymix",
                    SpreadSetting = m
                }); ;
                // Saves the diary through the diary service only after the new entry has been
                // added.
                _diaryService?.UpdateDiary(d);
            }
            return d;
        }

        /// <summary>
        /// Event property changed
        /// </summary>
        private void OnPropertyChanged(object o, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Runs for every property change on easymixState, whatever its name, and repeats the
            // refresh done in OnNavigatedTo.
            if (_diaryStateService?.easymixState?.dropPoints?.Any() == true)
            {
                dropPoints = _diaryStateService.easymixState.dropPoints;
                RaisePropertyChanged("dropPoints");
            }
            if (_diaryStateService?.easymixState?.Master?.appFilterMixComponents?.Any() == true)
            {
                AppFilterMixComponents = _diaryStateService.easymixState.Master?.appFilterMixComponents;
                RaisePropertyChanged("fullMixComponents");
            }
            // Uses the same width formula as OnNavigatedTo: 45 per component plus 65, with the bar
            // 20 narrower.
            sliderWidth = (30 * _diaryStateService?.easymixState?.Master?.appFilterMixComponents?.Count ?? 0) + (15 * _diaryStateService?.easymixState?.Master?.appFilterMixComponents?.Count ?? 0) + 65;
            sliderBarWidth = sliderWidth - 20;
            if (_diaryStateService?.diaryState?.diary != null)
            {
                vkValue = SpreaderToolbox.Services.System.HelperService.GetActualSpreadSetting(_diaryStateService.diaryState.diary)?.normalSpreading?.dropPoint ?? 0;
            }
        }
        #endregion
    }
}
