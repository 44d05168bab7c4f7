/*
 * Runs a photo grid for a spreader check, where each button stands for one mat slot at a row and
 * column of a four-row grid. After camera permission is granted, navigating here loads the diary
 * and initializes the shared easycheck state. It then fills the per-slot texts and isValid arrays
 * from mattCoverage, builds working-width labels on a background task, and enables moving on only
 * when each of columns 0 to 3 has at least two measured mats. Tapping a slot stores its position
 * in the shared state and opens the camera page; if that slot already has a value, the user must
 * confirm a retake first. Next passes kit values derived from the working width to the following
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Services.System;
using SpreaderToolbox.ViewModels.OptimizationFolder.Extensions;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Models.Intern.EasyCheckModels;
using SpreaderToolbox.Resx;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using Unit_Conversion.Enums;
using Xamarin.Forms;
using Xamarin.Essentials;
using DisplayInfo = Xamarin.Essentials.DisplayInfo;

namespace SpreaderToolbox.ViewModels.OptimizationFolder;

public class EasycheckPhotoPageViewModel : EasycheckPhotoPageExtension, ITapLock
{
    private readonly IImageFactory _imageFactory;
    private readonly IDiaryStateService _diaryStateService;

    public ImageSource streuerIcon => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_streuer_easycheck.png");

    public ImageSource fahrspurSource => ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.icon_fahrspur.png");

    public ImageSource LeftImageSource => Selviria.IoM.UIFramework.Icons.ARROW_LEFT.ToIconFont();

    public TapLockVars TapLockVars { get; set; }
        
    public ImageSource schlepperImageSource { get; set; }

    public int schlepperRotation { get; set; }
    public int schlepperWidth { get; set; }
    public int buttonWidth { get; set; }

    public ICommand buttonClickedCommand { get; set; }

    public ICommand nextClickCommand { get; set; }

    public ICommand LeftImageCommand { get; set; }


    public string PageTitle => AppResources.Easycheck;

    public string workingWidth1 { get; set; }
    public string workingWidth2 { get; set; }
    public string workingWidth3 { get; set; }
    /// <summary>
    /// These two flags are always set as opposites once OnNavigatedTo runs; before that only
    /// inputInvalid starts true.
    /// </summary>
    public bool inputInvalid { get; set; }
    public bool inputValid { get; set; }
 
    /// <summary>
    /// Set in OnNavigatedTo; OnAppearing and NextPage read it, so they rely on navigation having
    /// happened first.
    /// </summary>
    private Diary diary { get; set; }

    public EasycheckPhotoPageViewModel(IPageDialogService pageDialogService,
                                       INavigationStackService navigationStackService,
                                       IImageFactory imageFactory,
                                       IDiaryStateService diaryStateService,
                                       IReportService reportService) : base(pageDialogService, navigationStackService, reportService)
    {
        // The Essentials display width is in pixels, so the button width below scales with screen
        // resolution.
        DisplayInfo mainDisplayInfo = DeviceDisplay.MainDisplayInfo;

        double width = mainDisplayInfo.Width;
        _imageFactory = imageFactory;
        _diaryStateService = diaryStateService;

        buttonClickedCommand = new AsyncRelayCommand<string>(ButtonClicked);
        nextClickCommand = new AsyncRelayCommand(NextPage);
        LeftImageCommand = new AsyncRelayCommand(Cancel);

        inputInvalid = true;

        // One twelfth of the screen width, capped at 66; for example, 720 gives 60, while 1080
        // gives 90 and is cut to 66.
        buttonWidth = (int)(width / 12.0);
        if(buttonWidth > 66)
        {
            buttonWidth = 66;
        }
        schlepperWidth = 50;
        schlepperRotation = 90;
    }


    private async Task ButtonClicked(string arrayPosition)
    {
        // The parameter is expected as "column,row", for example "2,1" for column 2 and row 1; a
        // null or single-part value is ignored.
        string[] numberStrings = arrayPosition?.Split(',') ?? Array.Empty<string>();
        if(numberStrings.Length < 2)
        {
            return;
        }

        // A part that fails to parse leaves its variable at 0, so it maps to column or row 0.
        int.TryParse(numberStrings[0], out int column);
        int.TryParse(numberStrings[1], out int row);

        await ProcessButton(row, column).ConfigureAwait(false);
    }


    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        base.OnNavigatedTo(parameters);

        // The permission request runs only when the check does not already report Granted; on
        // refusal the page goes back and opens the app settings on the main thread, and returns
        // before any state is loaded.
        if (await Permissions.CheckStatusAsync<Permissions.Camera>().ConfigureAwait(true) != PermissionStatus.Granted
             && await Permissions.RequestAsync<Permissions.Camera>().ConfigureAwait(true) != PermissionStatus.Granted)
        {
            await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertError, AppResources.AppPermissionNotGranted, AppResources.DisplayAlertOk).ConfigureAwait(false);
            Device.BeginInvokeOnMainThread(async () =>
                                           {
                                               await NavigateBack();
                                               AppInfo.ShowSettingsUI();
                                           });
            return;
        }

        diary = _diaryStateService.diaryState.diary;
        // The easycheck state must be initialized before FotoCallBack and CheckIfValuesAreValid,
        // which both read its mattCoverage.
        _diaryStateService.InitializeEasyCheckState();

        FotoCallBack();
        OnAppearing();


        inputInvalid = false;
        inputValid = true;

        RaisePropertyChanged("inputInvalid");
        RaisePropertyChanged("inputValid");
            
        if (CheckIfValuesAreValid())
        {
            inputInvalid = false;
            inputValid = true;
            RaisePropertyChanged("inputInvalid");
            RaisePropertyChanged("inputValid");
        }
        else
        {
            inputInvalid = true;
            inputValid = false;
            RaisePropertyChanged("inputInvalid");
            RaisePropertyChanged("inputValid");
        }
    }

    private async Task Cancel()
    {
        await NavigateBack();
    }

    private void FotoCallBack()
    {
        // A mat with null coverage is marked invalid and shown as "x"; any other mat is marked
        // valid and shows its value.
        foreach (MattPosition matt in _diaryStateService.easycheckState.mattCoverage.Keys)
        {
            if(_diaryStateService.easycheckState.mattCoverage[matt] == null)
            {
                SetIsValidValue(matt.row, matt.col, false, _diaryStateService.easycheckState.mattCoverage[matt]);
                continue;
            }
                
            SetIsValidValue(matt.row, matt.col, true, _diaryStateService.easycheckState.mattCoverage[matt]);
        }

        this.ReleaseTapLock();
    }

    private async Task ProcessButton(int rowCopied, int colCopied)
    {
        // The tapped position is written to the shared state before the lock check, so it is
        // overwritten even when the tap is then ignored.
        _diaryStateService.easycheckState.row = rowCopied;
        _diaryStateService.easycheckState.col = colCopied;

        if (this.AcquireTapLock())
        {
            // A slot that already holds a value needs confirmation before retaking; answering no
            // releases the lock and stays on this page.
            if (CheckIsValidValue(rowCopied, colCopied))
            {
                if(!await pageDialogService.DisplayAlertAsync(AppResources.EasycheckPhotoPageDisplayAlertWarnung, AppResources.EasycheckPhotoPageDisplayAlertFotoNeuAufnehmen, AppResources.EasycheckPhotoPageDisplayAlertJa, AppResources.EasycheckPhotoPageDisplayAlertNein))
                {
                    this.ReleaseTapLock();
                    return;
                }

                await NavigateTo("CameraBasePage");
                this.ReleaseTapLock();
            }
            else
            {
                await NavigateTo("CameraBasePage");
                this.ReleaseTapLock();
            }
        }
    }

    /// <summary>
    /// Slots are stored column by column in groups of four, so row 1 in column 2 maps to index 1 +
    /// 2 * 4 = 9. A slot counts as filled only when its isValid entry is non-null and its text is
    /// not "x".
    /// </summary>
    private bool CheckIsValidValue(int row, int col)
    {
        if (isValid[row + (col * 4)] == null || texts[row + (col * 4)] == "x")
        {
            return false;
        }

        return true;
    }

    private void SetIsValidValue(int row, int col, bool value, double? coverrage)
    {
        // Coverage is shown divided by ten with one decimal, so 123 becomes "12.3", using the
        // current culture's separators; a null coverage keeps "x".
        string correctValue = "x";
        if (coverrage.HasValue)
        {
            correctValue = string.Format("{0:N1}", coverrage / 10);
        }

        texts[row + (col * 4)] = correctValue;
        isValid[row + (col * 4)] = value;

        // The change is raised for the whole arrays, so the view rebinds every slot and not just
        // this one.
        RaisePropertyChanged("texts");
        RaisePropertyChanged("isValid");
    }

    private bool CheckIfValuesAreValid()
    {
        // Each of the four columns needs at least two mats with non-null coverage; a column with
        // only one value makes the whole result false.
        bool isOk0 = _diaryStateService.easycheckState.mattCoverage.Count(x => x.Key.col == 0 && x.Value != null) >= 2;
        bool isOk1 = _diaryStateService.easycheckState.mattCoverage.Count(x => x.Key.col == 1 && x.Value != null) >= 2;
        bool isOk2 = _diaryStateService.easycheckState.mattCoverage.Count(x => x.Key.col == 2 && x.Value != null) >= 2;
        bool isOk3 = _diaryStateService.easycheckState.mattCoverage.Count(x => x.Key.col == 3 && x.Value != null) >= 2;

        return isOk0 && isOk1 && isOk2 && isOk3;
    }

    /// <summary>
    /// This runs as async void from OnNavigatedTo, so the caller does not wait for the labels
    /// before continuing.
    /// </summary>
    private async void OnAppearing()
    {
        await Task.Run(() =>
        {
            var spreadSettings = HelperService.GetActualSpreadSetting(diary);
            double width = spreadSettings?.workingWidth.GetValueOrDefault() ?? 0;

            if (spreadSettings != null)
            {
                // The labels mark one, two and three sixths of the working width. For example, 36
                // gives "6.0", "12.0" and "18.0", followed by "m" when unitType matches the metric
                // name regardless of case, otherwise "ft". A null spread setting leaves the labels
                // unchanged.
                workingWidth1 = $"{(width * 1.0 / 6.0).ToString("F1")}{(string.Equals(diary.machineProfile.unitType, MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase) ? "m" : "ft")}";
                workingWidth2 = $"{(width * 2 / 6.0).ToString("F1")}{(string.Equals(diary.machineProfile.unitType, MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase) ? "m" : "ft")}";
                workingWidth3 = $"{(width * 3 / 6.0).ToString("F1")}{(string.Equals(diary.machineProfile.unitType, MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase) ? "m" : "ft")}";
            }

            schlepperImageSource = _imageFactory.GetImageSource(diary.machineProfile.spreader.machineType,
                ImageFactory.ImageSize.IMGSMALL);
        });


        // The notifications are raised after the background work has finished, so the view reads
        // the values that were just set.
        RaisePropertyChanged("workingWidth1");
        RaisePropertyChanged("workingWidth2");
        RaisePropertyChanged("workingWidth3");
        RaisePropertyChanged("schlepperImageSource");
    }

    private async Task NextPage()
    {
        SpreadSetting spreadSettings = HelperService.GetActualSpreadSetting(diary);
        // A missing spread setting passes a working width of 0 to ProcessKitValues.
        parameters = NavigationParameterService.AddOrUpdateParameter(parameters, "kit_values",
            _diaryStateService.easycheckState.ProcessKitValues(spreadSettings?.workingWidth.GetValueOrDefault() ?? 0));

        // In Prism, the leading slash makes this an absolute navigation, which replaces the
        // navigation stack.
        await NavigateTo("/TrichterPage");
    }
}
