/*
 * Backs a bottom sheet that shows translated information about the sideshift opening beside an
 * illustration. It offers two ways to close: its own CloseCommand and a close button at the
 * trailing end of its navigation bar. Each is a separate overlay command of the close-after type
 * that carries no action of its own.
 */
using Xamarin.Forms;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Selviria.IoM.UIFramework;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.Resources;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder.BottomSheets;

public class SideshiftOpeningBottomSheetViewModel : BottomSheetViewModel, IBottomSheetWithNavigationViewModel
{
    public ImageSource Image { get; set; }
    /// <summary>
    /// These properties are expression-bodied, so every read calls the translation loader again
    /// instead of keeping a stored value.
    /// </summary>
    public string InfoTextTitle => TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidSideInfoTitle");
    public string InfoText => TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidSideInfoText");
    public ImageSource SideshiftOpeningImage => NamedResource.MiscIcon("abdrehvorrichtung");
    public IOverlayCommand CloseCommand { get; }

    public INavigationBarViewModel NavigationBarViewModel { get; set; }

    public SideshiftOpeningBottomSheetViewModel(string title) : base(false, true, true)
    {
        CloseCommand = new OverlayCommand(null, null, OverlayCloseType.CLOSE_AFTER);
        // The trailing icon is a 24-point close glyph from the UIFrameworkIcons font, and its
        // command closes the sheet the same way CloseCommand does.
        NavigationBarViewModel = new NavigationBarViewModel(title)
        {
            TrailingImageSource = Icons.CLOSE.ToIconFont("UIFrameworkIcons", size: 24),
            TrailingCommand = new OverlayCommand(null, null, OverlayCloseType.CLOSE_AFTER)
        };
    }
}
