using System.Threading.Tasks;

namespace SpreaderToolbox.Services
{
    /// <summary>  
    /// Navigation service abstracting prism navigation.  
    /// </summary>  
    public interface IBasicNavigationService
    {
        /// <summary>
        /// Navigate to the <see cref="AppStartPage"/> and replace the <see cref="Xamarin.Forms.NavigationPage"/> as 
        /// root page.
        /// </summary>
        Task OnNavigateToAppStart();
        
        /// <summary>
        /// Handles navigation after the disclaimer page was shown and accepted.
        /// </summary>
        Task OnContinueAfterDisclaimer();

        /// <summary>
        /// Navigate to the <see cref="LoginPage"/> and replace the <see cref="Xamarin.Forms.NavigationPage"/> as 
        /// root page.
        /// </summary>
        Task NavigateToLogin();
    }
}
