/*
 * Abstract base for dialogs that show a title over a list of bulletin entries. It fixes the
 * overlay type to DIALOG and stores what subclasses pass in, all read-only after construction.
 */
using System.Collections.Generic;
using static Selviria.IoM.UIFramework.Services.OverlayService;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Overlays;

namespace SpreaderToolbox.ViewModels.DialogViewModels
{
    public abstract class BulletinDialogViewModel : IDialogViewModel
    {
        public OverlayType OverlayType => OverlayType.DIALOG;

        public bool UseClickOutsideToClose { get; }

        public string Title { get; }

        public IList<BulletinViewModel> BulletinViewModels { get; }

        /// <summary>
        /// Outside clicks close the dialog by default; LoginPromoDialogViewModel passes false to
        /// turn this off.
        /// </summary>
        public BulletinDialogViewModel(string title, IList<BulletinViewModel> bulletinViewModels, bool useClickOutsideToClose = true)
        {
            Title = title;
            BulletinViewModels = bulletinViewModels;
            UseClickOutsideToClose = useClickOutsideToClose;
        }
    }
}
