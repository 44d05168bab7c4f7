/*
 * A bottom sheet view model that takes a measured weight as text, turns it into a nullable double
 * and hands it to the calibration aid service before opening the result page. The constructor
 * reads the diary once, and its unit type sets the unit label on both text fields. Each edit of
 * the weight field updates WeightValue, and the add command re-checks whether it can run whenever
 * that value changes. Running the command picks a calibration factor or a slider opening
 * calculation from the spreader configuration, then navigates on the main thread, with IsBusy set
 * true before and false after.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Navigation;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Selviria.IoM.UIFramework.Extensions;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.Converter;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using CommunityToolkit.Mvvm.ComponentModel;
using SpreaderToolbox.Exceptions;
using SpreaderToolbox.Core.Interfaces;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder.BottomSheets
{
     [ObservableObject]
     internal partial class EnterWeightBottomSheetViewModel : BottomSheetViewModel, IBottomSheetWithNavigationViewModel
     {
          #region Private Fields
          private readonly INavigationStackService navigationStackService;

          private readonly ICalibrationAidService calibrationAidService;

          private readonly NullableDoubleConverter converter;

          /// <summary>
          /// Captured once in InitializeVariables; CalculateAndContinue reads this same instance
          /// rather than fetching the diary again.
          /// </summary>
          private Diary diary;

          private const double ICON_SIZE = 32;
          private static readonly Color ICON_COLOR = Colors.FontPrimary;
          #endregion

          #region Public Property
          public String UnitOfMeasurement { get; set; }

          [ObservableProperty]
          private bool isBusy;

          [ObservableProperty]
          private double? weightValue;

          public ICommand CloseCommand { get; set; }

          public ICommand AddButtonCommand { get; set; }


          public ImageSource CloseIconSource =>
               new FontImageSource
               {
                    Glyph = Icons.CLOSE,
                    FontFamily = "UIFrameworkIcons",
                    Color = Colors.Primary,
                    Size = 24
               };

          public ImageSource BucketWeightIcon
               => MySpreaderIcons.WEIGHT_BUCKET.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);

          public ITextFieldViewModel WeightViewModel { get; set; }

          public ITextFieldViewModel ExpectedWeightViewModel { get; set; }

          public INavigationBarViewModel NavigationBarViewModel { get; set; }
          #endregion

          #region Constructors
          public EnterWeightBottomSheetViewModel(
              INavigationStackService navigationStackService,
              ICalibrationAidService calibrationAidService)
              : base(false, true, true)
          {
               this.navigationStackService = navigationStackService;
               this.calibrationAidService = calibrationAidService;

               // Kept as a field so WeightValueChanged can reuse one converter on every keystroke.
               converter = new NullableDoubleConverter();

               // Order matters: InitializeVariables sets UnitOfMeasurement, which the text fields
               // need for their unit labels, and InitializeCommands creates CloseCommand, which
               // the navigation bar picks up in InitializeViewModels.
               InitializeVariables();
               InitializeCommands();
               InitializeViewModels();
          }
          #endregion


          #region Methods
          private void InitializeVariables()
          {
               diary = calibrationAidService.GetDiary();
               // If the diary, its machine profile or the unit type is null, the unit becomes an
               // empty string and is still passed to the unit converter.
               UnitOfMeasurement = diary?.machineProfile?.unitType ?? string.Empty;

               IsBusy = false;
          }

          private void InitializeCommands()
          {
               CloseCommand = new OverlayCommand(null, null, OverlayCloseType.CLOSE_AFTER);
               // ObservesProperty re-queries CanContinue each time WeightValue raises a change, so
               // the button stays disabled until a value exists.
               AddButtonCommand = new DelegateCommand(async () =>
               {
                    await CalculateAndContinue();
               },
               CanContinue).ObservesProperty(() => WeightValue);
          }

          private void InitializeViewModels()
          {
               WeightViewModel = new TextFieldViewModel(BucketWeightIcon, null, TranslationLoader.LoadCalibrationAidTranslation("Weight"), new UnitToWeightConverter().Convert(UnitOfMeasurement, typeof(string), null, null) as string, null, false, Keyboard.Numeric, ReturnType.Done)
               {
                    // Every text change re-parses the whole field, so WeightValue always mirrors
                    // the current text.
                    TextChangedCommand = new Command(WeightValueChanged)
               };

               ExpectedWeightViewModel = new TextFieldViewModel(BucketWeightIcon, null, TranslationLoader.LoadCalibrationAidTranslation("ExpectedWeightText"), new UnitToWeightConverter().Convert(UnitOfMeasurement, typeof(string), null, null) as string, null, false, Keyboard.Numeric, ReturnType.Default)
               {
                    // Shown with two decimals in the current culture, e.g. 12.5 becomes "12.50"; a
                    // null expected weight leaves the field empty. The field is disabled, so it is
                    // display-only.
                    Text = calibrationAidService.GetExpectedWeight()?.ToString("F2"),
                    IsEnabled = false
               };

               NavigationBarViewModel = new NavigationBarViewModel(TranslationLoader.LoadCalibrationAidTranslation("EnterWeight"))
               {
                    TrailingImageSource = CloseIconSource,
                    TrailingCommand = CloseCommand
               };
          }

          /// <summary>
          /// Only a non-null WeightValue lets the command run, which is what makes
          /// WeightValue.Value safe in CalculateAndContinue.
          /// </summary>
          private bool CanContinue() => WeightValue != null;

          private async Task CalculateAndContinue()
          {
               IsBusy = true;

               // A null anywhere along this chain counts as false, sending the weight to the
               // slider opening calculation.
               var electronicSliderControl = diary?.machineProfile?.spreader?.configuration?.electronicSliderControl ?? false;

               if (electronicSliderControl)
               {
                    await calibrationAidService.CalculateNewCalibrationFactor(WeightValue.Value);
               }
               else
               {
                    await calibrationAidService.CalculateNewSliderOpening(WeightValue.Value);
               }

               // Navigation is marshalled to the main thread; a PageNotFoundException is reported
               // with the target and current page and then swallowed, so execution still reaches
               // the IsBusy reset.
               await Device.InvokeOnMainThreadAsync(async () =>
               {
                    try
                    {
                         await navigationStackService.NavigateTo("CalibrationAidResultPage").ConfigureAwait(true);
                    }
                    catch (PageNotFoundException e)
                    {
                         Crashes.TrackError(e, new Dictionary<string, string>
                         {
                              {"nav_page", "CalibrationAidResultPage"},
                              {"actual_page", navigationStackService.GetLatestPage()}
                         });
                    }
               });

               IsBusy = false;
          }

          private void WeightValueChanged()
          {
               // The converted result replaces WeightValue, which in turn triggers the command's
               // CanContinue check.
               WeightValue = (double?)converter.ConvertBack(WeightViewModel.Text, typeof(double?), null, null);
          }
          #endregion
     }
}
