/*
 * View model for the diary entry page. It reads and writes the spread amount, speed, disc, working
 * width and description directly on the shared diary state held by IDiaryStateService, and re-runs
 * ValidateInput after each change so isValid stays current. The constructor subscribes to the
 * state's PropertyChanged event and OnRemovedFromViewStack removes that subscription.
 * OnNavigatedTo picks unit labels, asks the service to initialize diary data and maps the stored
 * material favourite. Save copies the inputs into the diary, computes or loads the initial spread
 * setting, applies unit and machine adjustments, creates the diary through the service and then
 * navigates on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using AutoMapper;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.Calculation;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Exceptions;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.Resx;
using Unit_Conversion.DependencyServices.ServiceInterfaces;
using Unit_Conversion.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using SpreaderToolbox.ProductDatabase.Validation;
using SpreaderToolbox.Models.UI.DisplayElements;
using IMapper = AutoMapper.IMapper;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using SpreaderToolbox.Models.State;
using SpreaderToolbox.Models.DiaryModels;

namespace SpreaderToolbox.ViewModels.DiaryFolder
{
    public class DiaryPageViewModel : BaseViewModel
    {


        /// <summary>
        /// Services come in through the constructor, and only the mapper is used without a null
        /// check; the other services are reached with null-conditional access in most places.
        /// </summary>
        private readonly IKeyBoardService keyBoardService;
        private readonly ILogger logger;
        private readonly ISpreadSettingCalculationService spreadSettingCalculationService;
        private readonly IUnitConverterService unitConverterService;
        private readonly IDiaryStateService diaryStateService;
        public MaterialFavoriteModel _materialFavorite;


        private readonly IMapper _mapper;

        public DiaryPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService, IKeyBoardService keyBoardService, IDiaryStateService diaryStateService,
            ILoggerFactory loggerFactory, ISpreadSettingCalculationService spreadSettingCalculationService, IUnitConverterService unitConverterService,
            IReportService reportService, IMapper mapper) : base(pageDialogService,
            navigationStackService, reportService)
        {
            // Each command only wraps a private method, so the view binds to these properties and
            // the work happens in Cancel, Save, SelectMaterial and ValidateInput.
            LeftImageCommand = new AsyncRelayCommand(Cancel);

            saveDiary = new AsyncRelayCommand(Save);

            tappedMaterialCommand = new AsyncRelayCommand(SelectMaterial);

            // Lets the view force a fresh validation result without writing any value, for example
            // after focus leaves an entry.
            validateCommand = new RelayCommand(() => { isValid = ValidateInput(); });

            logger = loggerFactory.CreateLogger(this);
            this.spreadSettingCalculationService = spreadSettingCalculationService;
            this.unitConverterService = unitConverterService;
            this.keyBoardService = keyBoardService;
            this.diaryStateService = diaryStateService;
            _mapper = mapper;

            validationStore = new bool[7];

            PageTitle = AppResources.Diary;
            // Starting text for the description counter, showing zero of the 50 characters that
            // the description setter accepts.
            textLength = "( 0 / 50 )";


            // Everything below needs the shared state, so a missing state leaves the defaults:
            // speed shown, km/h unit and no change subscription.
            if (diaryStateService?.diaryState != null)
            {
                
                // This subscription keeps the view model reachable from the shared state until
                // OnRemovedFromViewStack detaches it.
                this.diaryStateService.diaryState.PropertyChanged += PropertyStateChanged;
                var profile = this.diaryStateService.diaryState.profile;
                // The speed input is shown unless the spreader reports electronic slider control
                // as exactly true, so a missing profile or configuration still shows it. This
                // matches the rule in ValidateInput that demands a positive speed only in that
                // same case.
                showWorkingSpeed = profile?.spreader?.configuration?.electronicSliderControl is not true;
                // SpeedUnit raises no change notification, so it is set here, before any binding
                // reads it, and keeps its km/h default for every unit type other than Imperial.
                if (string.Equals(diaryStateService.diaryState.diary.machineProfile.unitType, MeasurementSystem.Imperial.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    SpeedUnit = "mp/h";
                }

               
            }

           

        }

        public MaterialFavoriteModel MaterialFavorite
        {
            get => _materialFavorite;
            set
            {
                // MaterialName is derived from MaterialFavorite, so its change is raised as well
                // for the label bound to it.
                SetProperty(ref _materialFavorite, value);
                RaisePropertyChanged(nameof(MaterialName));
            }
        }

        public string SpeedUnit { get; set; } = "km/h";


        private bool _isValid;

        /// <summary>
        /// Holds the result of the last ValidateInput run. Every input setter, the validate command
        /// and OnNavigatedTo refresh it.
        /// </summary>
        public bool isValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }


        private bool _showWorkingSpeed;

        public bool showWorkingSpeed
        {
            get => _showWorkingSpeed;
            set => SetProperty(ref _showWorkingSpeed, value);
        }


        public string PageTitle { get; set; }

        #region ViewModelProperties

        private bool _working;

        public bool working
        {
            get => _working;
            set => SetProperty(ref _working, value);
        }

        public string MaterialName => MaterialFavorite?.MaterialName ?? null;

        /// <summary>
        /// The value lives on the shared state, not in this view model, so Save and ValidateInput
        /// read what the user typed. Without a state the value is dropped, but validation still
        /// runs.
        /// </summary>
        public double? spreadValue
        {
            get => diaryStateService?.diaryState?.spreadValue;
            set
            {
                if (diaryStateService?.diaryState != null)
                {
                    diaryStateService.diaryState.spreadValue = value;
                }

                isValid = ValidateInput();
            }
        }


        public double? speed
        {
            get => diaryStateService?.diaryState?.speed;
            set
            {
                if (diaryStateService?.diaryState != null)
                {
                    diaryStateService.diaryState.speed = value;
                }

                isValid = ValidateInput();
            }
        }

        private string applicationRateText;

        public string ApplicationRateText
        {
            get => applicationRateText;
            set => SetProperty(ref applicationRateText, value);
        }

        /// <summary>
        /// A new list is built on every read from the state's discs. If any part of the chain is
        /// null, an empty list is returned, so the picker never binds to null.
        /// </summary>
        public List<Disc> discs => (diaryStateService?.diaryState?.discs?.EnsurePublicName())?.ToList() ?? new List<Disc>();

        private ObservableCollection<IDisplayElement> workingWidthElements;

        /// <summary>
        /// Liste aller Arbeitsbreite-Einträge für die Liste aufklappbar
        /// </summary>
        public ObservableCollection<IDisplayElement> WorkingWidthElements
        {
            get => workingWidthElements;
            set => SetProperty(ref workingWidthElements, value);
        }

        /// <summary>
        /// ausgewählte Arbeitsbreite für die Liste
        /// </summary>
        public IDisplayElement WorkingWidthElement
        {
            // The selection is stored on the shared state so that ValidateInput and Save use it.
            // Change notifications for it come from PropertyStateChanged, not from this setter.
            get => diaryStateService.diaryState.WorkingWidthElement;
            set => diaryStateService.diaryState.WorkingWidthElement = value;
        }

        /// <summary>
        /// A null selection is ignored, so clearing the picker keeps the previous disc. A real
        /// choice goes through SetDisc on the service rather than a plain assignment.
        /// </summary>
        public Disc disc
        {
            get => diaryStateService?.diaryState?.disc;
            set
            {
                if (diaryStateService?.diaryState != null && value != null)
                    diaryStateService.SetDisc(value);

                isValid = ValidateInput();
            }
        }

        /// <summary>
        /// Input longer than 50 characters is rejected: the stored text stays unchanged and raising
        /// the change makes the bound entry read it back, which undoes the edit. Text of exactly 50
        /// characters is accepted. Null is also accepted, and the counter then shows "( / 50 )".
        /// </summary>
        public string description
        {
            get => diaryStateService?.diaryState?.diary?.testDescription;
            set
            {
                if (value?.Length > 50)
                {
                    RaisePropertyChanged("description");
                }
                else if (diaryStateService?.diaryState?.diary != null)
                {
                    diaryStateService.diaryState.diary.testDescription = value;
                    textLength = "( " + diaryStateService?.diaryState?.diary?.testDescription?.Length +
                                 "/ 50 )";
                }
            }
        }

        private string _textLength;

        public string textLength
        {
            get => _textLength;
            set => SetProperty(ref _textLength, value);
        }

        public bool[] validationStore { get; set; }

        #endregion ViewModelProperties

        public ICommand LeftImageCommand { get; set; }
        public ICommand saveDiary { get; set; }
        public ICommand tappedMaterialCommand { get; set; }
        public ICommand validateCommand { get; set; }

        /// <summary>
        /// Called on each navigation to this page, including returns from pages pushed on top of
        /// it, so the labels, validation and material are refreshed every time.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only an exact "Metric" unit type (ignoring case) gets metre and kg/ha labels. Any
            // other value, including a missing one, gets feet and lb/ac.
            if (string.Equals(diaryStateService?.diaryState?.diary?.machineProfile?.unitType,
                MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                WorkingWidthSource =
                    ImageSource.FromResource("SpreaderToolbox.Resources.Icons.working_width_meters.png");

                ApplicationRateText = AppResources.KiloPerHektar;
            }
            else
            {
                WorkingWidthSource =
                    ImageSource.FromResource("SpreaderToolbox.Resources.Icons.working_width_feet.png");

                ApplicationRateText = AppResources.PoundPerAcre;
            }

            isValid = ValidateInput();
            diaryStateService?.InitializeDataForDiary();

            // The material is mapped again from whatever material favourite the state holds at
            // this point. A null source gives the mapper's result for null.
            MaterialFavorite = _mapper.Map<MaterialFavoriteModel>(diaryStateService?.diaryState?.materialFavorite);



        }



        #region Methods

        private async Task Cancel()
        {
            await NavigateBack();
        }

        private async Task SelectMaterial()
        {
            await NavigateTo("MaterialChooserPage");
        }

        /// <summary>
        /// Reacts only to the two state properties that carry picker lists, and ignores events that
        /// have no property name.
        /// </summary>
        private void PropertyStateChanged(object o, PropertyChangedEventArgs e)
        {
            if (e is null || e.PropertyName is null)
                return;

            if (e.PropertyName.Equals(nameof(diaryStateService.diaryState.WorkingWidthElements)))
            {
                // The state's working width entries are copied into a new collection, so the list
                // bound here does not share the state's own instance. Both properties are raised
                // again on the main thread because the state may change from a background task.
                WorkingWidthElements = new ObservableCollection<IDisplayElement>(diaryStateService.diaryState.WorkingWidthElements);
                Device.BeginInvokeOnMainThread(() =>
                {
                    RaisePropertyChanged("WorkingWidthElements");
                    RaisePropertyChanged("WorkingWidthElement");
                });
            }

            // The discs getter rebuilds its list when read, so raising the change on the main
            // thread is enough to refresh the picker and its selected disc.
            if (e.PropertyName.Equals(nameof(diaryStateService.diaryState.discs)))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    RaisePropertyChanged("discs");
                    RaisePropertyChanged("disc");

                });
            }
        }

        /// <summary>
        /// The working flag stays set for the whole save and is cleared in every case by the
        /// finally block, including after success and after navigation.
        /// </summary>
        private async Task Save()
        {
            try
            {
                // Save does nothing on invalid input.
                working = true;
                keyBoardService?.CloseKeyBoard();
                // Save does nothing on invalid input.
                if (ValidateInput())
                {
                    // The spread amount and speed are copied from the state inputs into the diary.
                    // A missing speed is stored as 0.
                    diaryStateService.diaryState.diary.spreadVolumne = diaryStateService.diaryState.spreadValue;

                    //Hier Mobiltestdaten erzeugen, mit leerer Liste
                    diaryStateService.diaryState.diary.mobileTestKitTests = new List<HistoryElement>();
                    diaryStateService.diaryState.diary.workingSpeed =
                        diaryStateService.diaryState.speed.GetValueOrDefault();

                    // This exception is caught below like any other error, so a missing material
                    // shows the general "no setting data" alert and is logged.
                    if (diaryStateService.diaryState.materialFavorite == null)
                        throw new ArgumentNullException(nameof(diaryStateService.diaryState.materialFavorite),
                            "No fertilizer was selected");

                    // Materials without mix components get a setting computed by the calculation
                    // service from the material, diary, disc and selected working width. Mixes use
                    // the setting the state service calculates itself.
                    if (diaryStateService?.diaryState?.materialFavorite.appFilterElement
                            .appFilterMixComponents == null)
                    {
                        //Einstellwerte für normales Streuen berechnen
                        diaryStateService.diaryState.diary.initialSpreadSetting =
                            await spreadSettingCalculationService.GenerateSpreadSetting(
                                diaryStateService.diaryState.materialFavorite.appFilterElement,
                                diaryStateService.diaryState.diary,
                                diaryStateService.diaryState.disc,
                                diaryStateService.diaryState.WorkingWidthElement.Value);
                    }
                    else
                    {
                        //Einstellwerte für normales Streuen aus State laden
                        diaryStateService.diaryState.diary.initialSpreadSetting =
                            diaryStateService.CalculateSpreadSetting();
                    }

                    // This is a nullable bool, and the test below treats null the same as false.
                    // With an Imperial profile, both switch points are converted in place from
                    // metres to feet, and a missing point is converted as 0.
                    var unitTypeImperial = diaryStateService?.diaryState?.diary?.machineProfile?
                        .unitType.Equals(MeasurementSystem.Imperial.ToString(), StringComparison.OrdinalIgnoreCase);

                    if (unitTypeImperial is true)
                    {
                        // Conversion runs after the setting is produced, so the diary keeps
                        // imperial values while the calculation works in metres.
                        diaryStateService.diaryState.diary.initialSpreadSetting.normalSpreading.switchOffPoint =
                            unitConverterService.ConvertMetersToFeet(diaryStateService.diaryState.diary
                                .initialSpreadSetting.normalSpreading.switchOffPoint
                                .GetValueOrDefault());

                        diaryStateService.diaryState.diary.initialSpreadSetting.normalSpreading.switchOnPoint =
                            unitConverterService.ConvertMetersToFeet(diaryStateService.diaryState.diary
                                .initialSpreadSetting.normalSpreading.switchOnPoint
                                .GetValueOrDefault());
                    }

                    // The machine type is compared with "ZGTX" ignoring case, and a missing
                    // spreader or type counts as false.
                    var isZGTX = diaryStateService?.diaryState?.diary?.machineProfile?.spreader?.machineType?.Equals("ZGTX",
                                     StringComparison.OrdinalIgnoreCase) is
                                  true;

                    if (isZGTX)
                    {
                        // For this machine type the material's weight1L value is written into
                        // calFactor on the diary's material and on the initial spread setting, so
                        // both hold the same factor.
                        var thousandPiecesWeight = diaryStateService.diaryState.diary.materialFavorite.appFilterElement
                            .weight1L;
                        diaryStateService.diaryState.diary.materialFavorite.appFilterElement.calFactor =
                            thousandPiecesWeight;
                        diaryStateService.diaryState.diary.initialSpreadSetting.calFactor = thousandPiecesWeight;
                    }

                    // Erstellung der SelmeRo
                    diaryStateService.CreateDiary();

                    // Navigation
                    if (diaryStateService?.easymixState != null)
                        await NavigateTo("EasyMixOverviewPage");
                    else
                    {
                        // The target page depends on whether the service holds an EasyMix state.
                        // With one, the save leads to the EasyMix overview; without it, to the
                        // spread setting page.
                        await NavigateTo("SpreadSettingPage");
                    }

                    
                }
            }
            catch (EasyMixException exception)
            {
                // An EasyMixException gets its own hint about a missing setting for the working
                // width. It is reported but not logged, unlike the general case below.
                ReportService.SendCrashReport(exception);

                if (pageDialogService != null)
                    await pageDialogService.DisplayAlertAsync(AppResources.Hint,
                        AppResources.EasyMixNoSettingForWorkingWidth,
                        AppResources.DisplayAlertOk);

                working = false;
            }
            catch (Exception exception)
            {
                ReportService.SendCrashReport(exception);

                if (pageDialogService != null)
                    await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertError,
                        AppResources.NoSettingDataExisting,
                        AppResources.DisplayAlertOk);

                logger.LogError("Error : " + DateTime.Now +
                                " || Error occured in Save, DiaryPage || Error-Message: " + exception.Message +
                                " || Stacktrace: " +
                                exception.StackTrace);

                working = false;
            }
            finally
            {
                working = false;
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: a spread amount accepted by
        /// Ranges.SpreadAmount, a selected disc, a non-zero working width, a non-null non-zero
        /// spread amount, and a speed above 0 unless electronic slider control is exactly true. For
        /// example, a speed of 0 fails without slider control but is ignored with it.
        /// </summary>
        private bool ValidateInput()
        {
            try
            {
                if (!Ranges.SpreadAmount.IsValid(diaryStateService?.diaryState?.spreadValue))
                {
                    return false;
                }

                if (diaryStateService?.diaryState?.disc == null)
                    return false;

                // With a state present but no working width selected, reading Value throws. The
                // catch below then logs the error and reports the input as invalid.
                var width = diaryStateService.diaryState.WorkingWidthElement.Value;


                if (width.Equals(0))
                    return false;



                if (diaryStateService?.diaryState?.spreadValue == null ||
                    diaryStateService.diaryState.spreadValue.Equals(0d))
                {
                    return false;
                }

                // The speed test "is not > 0d" fails for null, zero and negative speeds alike.
                if (diaryStateService?.diaryState?.profile?.spreader?.configuration?.electronicSliderControl is
                        not true)
                    if (diaryStateService?.diaryState?.speed is not > 0d)
                        return false;

                return true;
            }
            catch (Exception exception)
            {
                logger.LogError("Error: " + DateTime.Now + " || Error occured in ValidateInput, DiaryPage" +
                                " || Error-Message: " +
                                exception.Message + " || Stacktrace: " + exception.StackTrace);
                return false;
            }
        }

        #endregion Methods





        #region Properties

        /// <summary>
        /// The back arrow is drawn from the UIFrameworkIcons font; the other icons are embedded
        /// image resources.
        /// </summary>
        public ImageSource LeftImageSource =>
            Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons");



        public ImageSource speechBubbleSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_vorgangsname.png");

        /// <summary>
        /// Unlike the fixed icons, this one changes with the unit system, so it has a backing field
        /// and raises a change when OnNavigatedTo sets it.
        /// </summary>
        private ImageSource workingWidthSource;

        public ImageSource WorkingWidthSource
        {
            get => workingWidthSource;
            set => SetProperty(ref workingWidthSource, value);
        }

        public ImageSource speedSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_geschwindigkeit.png");

        public ImageSource discSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_streuscheibe.png");

        public ImageSource materialSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_duenger.png");

        public ImageSource kghaSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge.png");

        #endregion Properties

        #region Functions

        /// <summary>
        /// Detaches the handler added in the constructor, so later state changes no longer reach a
        /// page that has left the stack.
        /// </summary>
        public override void OnRemovedFromViewStack()
        {
            base.OnRemovedFromViewStack();

            // do additional cleanup here
            if (diaryStateService?.diaryState != null)
                diaryStateService.diaryState.PropertyChanged -= PropertyStateChanged;

        }

        #endregion
    }
}
