/*
 * Backs a bottom sheet that explains the slide opening with translated text and an illustration.
 * The only way to close it defined here is the close button at the trailing end of its navigation
 * bar.
 */
using Xamarin.Forms;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.Resources;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder.BottomSheets;

public class SlideOpeningBottomSheetViewModel : BottomSheetViewModel, IBottomSheetWithNavigationViewModel
{
    /// <summary>
    /// Title and text are expression-bodied, so the translation loader runs on every read.
    /// </summary>
    public string InfoTextTitle => TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidSlideOpeningInfoTitle");
    public string InfoText => TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidSlideInfoText");
    public ImageSource CalibrationOpeningImage => NamedResource.MiscIcon("abdrehen");

    public SlideOpeningBottomSheetViewModel(string title) : base(false, true, true)
    {
        // The close glyph is built directly as a FontImageSource in the primary colour at size 24.
        // Its command has no action and closes the overlay afterwards.
        NavigationBarViewModel = new NavigationBarViewModel(title)
        {
            TrailingImageSource = new FontImageSource
            {
                Glyph = Icons.CLOSE,
                FontFamily = "UIFrameworkIcons",
                Color = Colors.Primary,
                Size = 24,
            },
            TrailingCommand = new OverlayCommand(null, null, OverlayCloseType.CLOSE_AFTER)
        };
    }
    public INavigationBarViewModel NavigationBarViewModel { get; set; }
}
