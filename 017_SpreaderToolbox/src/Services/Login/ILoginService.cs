using System.Threading.Tasks;

namespace SpreaderToolbox.Services.Login
{
    /// <summary>
    /// Service for the login enforcement management.
    /// </summary>
    public interface ILoginService
    {
        /// <summary>
        /// Returns <c>true</c> if the login page shall shown, or <c>false</c> otherwise.
        /// </summary>
        bool IsShowLoginRequired { get; }

        /// <summary>
        /// Sets whether the login page shall be shown.
        /// </summary>
        /// <param name="required"><c>true</c> if login is required, or <c>false</c> otherwise.</param>
        Task SetIsShowLoginRequired(bool required);

        /// <summary>
        /// If necessary display the promotion login page if it is required to promote the login to the user.
        /// </summary>
        Task ShowPromoIfNecessary();
    }
}
