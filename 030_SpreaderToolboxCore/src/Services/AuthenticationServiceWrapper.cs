namespace SpreaderToolbox.Core.Services
{
    using System.Threading.Tasks;
    using Selviria.IoM.AppFramework.Authentication;
    using Selviria.IoM.AppFramework.Authentication.Models;

    /// <summary>
    /// The app's access to the sign-in: the framework's authentication service, with the session
    /// also kept by the property service (which tells a logged-in user from one who skipped).
    /// </summary>
    public interface IAuthenticationServiceWrapper
    {
        /// <exception cref="System.Exception">The sign-in server refused the credentials or could not be reached.</exception>
        Task<Session> LoginAsync(string username, string password);

        void Logout();

        /// <summary>
        /// The logged-in user, or null when nobody is logged in.
        /// </summary>
        Task<User?> GetUserAsync();
    }

    public class AuthenticationServiceWrapper : IAuthenticationServiceWrapper
    {
        private readonly IAuthenticationService authenticationService;
        private readonly IPropertyService propertyService;

        public AuthenticationServiceWrapper(IAuthenticationService authenticationService, IPropertyService propertyService)
        {
            this.authenticationService = authenticationService;
            this.propertyService = propertyService;
        }

        public async Task<Session> LoginAsync(string username, string password)
        {
            var session = await authenticationService.LoginAsync(username, password).ConfigureAwait(false);
            await propertyService.StoreSession(session).ConfigureAwait(false);
            return session;
        }

        public void Logout()
        {
            authenticationService.Logout();
            propertyService.StoreSession(null);
        }

        public Task<User?> GetUserAsync() => authenticationService.GetUserAsync()!;
    }
}
