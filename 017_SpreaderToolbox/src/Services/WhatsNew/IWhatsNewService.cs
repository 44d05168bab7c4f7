using System.Collections.Generic;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.ViewModels;

namespace SpreaderToolbox.Services.WhatsNew
{
    /// <summary>
    /// Shows news about the app and supplies it as bulletin view models.
    /// </summary>
    public interface IWhatsNewService
    {
        /// <summary>
        ///     Shows the What's New pop-up if there is pending information to show.
        /// </summary>
        Task ShowIfNecessary();

        /// <summary>
        ///     Returns claims the app has gained as view models suitable for
        ///     <see cref="BulletinView" />
        /// </summary>
        IList<BulletinViewModel> GetBulletinViewModels();
    }
}
