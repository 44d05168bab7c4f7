/*
 * Login-promotion bulletin dialog with two buttons that both clear the login-required flag through
 * the login service. The register button uses CLOSE_BEFORE and does nothing else. The continue
 * button uses CLOSE_AFTER and navigates to app start once the flag is cleared. Closing by clicking
 * outside is disabled, so the dialog is left only through these buttons.
 */
using System.Collections.Generic;
using SpreaderToolbox.Services.Login;
using SpreaderToolbox.Core.Resources;
using Selviria.IoM.UIFramework.Commands;
using System;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using SpreaderToolbox.Resx;
using Selviria.IoM.UIFramework.ViewModels;
using SpreaderToolbox.Services;

namespace SpreaderToolbox.ViewModels.DialogViewModels
{
    public class LoginPromoDialogViewModel : BulletinDialogViewModel
    {
        public Xamarin.Forms.ImageSource LogoImageSource => ResourceLoader.MySelviriaLogo;

        public IButtonViewModel LoginButton { get; }
        public IButtonViewModel ContinueButton { get; }

        public LoginPromoDialogViewModel(
            ILoginService loginService,
            IBasicNavigationService appStartNavigationService,
            string title,
            IList<BulletinViewModel> bulletinViewModels
        )
            : base(title, bulletinViewModels, false)
        {
            // This button does not navigate anywhere itself; its only effect is the login-service
            // call.
            LoginButton = new ButtonViewModel(AppResources.RegisterNow)
            {
                ClickCommand = new OverlayCommand(
                    _ => loginService.SetIsShowLoginRequired(false),
                    null,
                    OverlayCloseType.CLOSE_BEFORE
                ),
            };

            ContinueButton = new ButtonViewModel(AppResources.ContinueWithoutLogin)
            {
                ClickCommand = new OverlayCommand(
                    async _ =>
                    {
                        // The flag change is awaited before navigation, so it has completed by the
                        // time the app-start flow begins.
                        await loginService.SetIsShowLoginRequired(false);
                        await appStartNavigationService.OnNavigateToAppStart();
                    },
                    null,
                    OverlayCloseType.CLOSE_AFTER
                ),
            };
        }
    }
}
