/*
 * Dialog telling the user that a feature is hidden, showing the logo from ResourceLoader and
 * offering a go-to-login button whose command the caller supplies. Its cancel button runs a
 * command that completes at once and closes afterwards.
 */
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Resx;

namespace SpreaderToolbox.ViewModels.DialogViewModels
{
    public class FeatureHidingDialogViewModel : DefaultDialogViewModel
    {
        /// <summary>
        /// All base arguments are positional, including the four nulls, the four flags and both
        /// center alignments, so they must follow the base constructor's parameter order exactly.
        /// </summary>
        public FeatureHidingDialogViewModel(
            IOverlayCommand goToLoginCommand
        )
            : base(
                AppResources.FeatureHidingTitle,
                AppResources.FeatureHidingMessage,
                ResourceLoader.MySelviriaLogo,
                AppResources.FeatureHidingGoToLogin,
                goToLoginCommand,
                null,
                null,
                null,
                null,
                AppResources.Cancel,
                new OverlayCommand(_ => System.Threading.Tasks.Task.CompletedTask, null, OverlayCloseType.CLOSE_AFTER),
                null,
                false,
                true,
                true,
                true,
                default(ButtonOrientationStyle),
                Xamarin.Forms.TextAlignment.Center,
                Xamarin.Forms.TextAlignment.Center
            )
        {
        }
    }
}
