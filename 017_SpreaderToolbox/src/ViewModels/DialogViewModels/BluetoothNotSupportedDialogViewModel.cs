/*
 * Preset dialog for a Bluetooth-not-supported notice, built from localized resources, with a null
 * third argument. Its single OK button carries an OverlayCommand with no action and CLOSE_AFTER.
 */
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using SpreaderToolbox.Resx;

namespace SpreaderToolbox.ViewModels.DialogViewModels
{
    public class BluetoothNotSupportedDialogViewModel : DefaultDialogViewModel
    {
        public BluetoothNotSupportedDialogViewModel()
            : base(
                AppResources.BluetoothNotSupportedTitle,
                AppResources.BluetoothNotSupportedMessage,
                null,
                AppResources.DisplayAlertOk,
                new OverlayCommand(null, null, OverlayCloseType.CLOSE_AFTER)
            )
        {
        }
    }
}
