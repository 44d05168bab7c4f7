/*
 * What's-new bulletin dialog that keeps the base default of closing on outside clicks. It adds one
 * OK button whose OverlayCommand has no action and uses CLOSE_AFTER.
 */
using System.Collections.Generic;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using SpreaderToolbox.Resx;

namespace SpreaderToolbox.ViewModels.DialogViewModels
{
    public class WhatsNewDialogViewModel : BulletinDialogViewModel
    {
        public IButtonViewModel ButtonViewModel { get; }

        public WhatsNewDialogViewModel(string title, IList<BulletinViewModel> bulletinViewModels)
            : base(title, bulletinViewModels)
        {
            ButtonViewModel = new ButtonViewModel(AppResources.DisplayAlertOk)
            {
                ClickCommand = new OverlayCommand(null, null, OverlayCloseType.CLOSE_AFTER),
            };
        }
    }
}
