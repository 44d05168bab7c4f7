using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.ServiceDiscovery;

namespace SpreaderToolbox.Services.User
{
    /// <summary>
    /// Account management service enables user to create new selviria account or reset account
    /// password in case if user forget password.
    /// User can make changes in first name, last name, email and password in case of existing user.
    /// </summary>
    public class AccountManagementService : IAccountManagementService
    {
        private readonly IServiceDiscoveryService serviceDiscovery;

        /// <summary>
        /// Creates a new instance of the <see cref="AccountManagementService" /> class.
        /// </summary>
        /// <param name="serviceDiscovery">The service discovery.</param>
        public AccountManagementService(IServiceDiscoveryService serviceDiscovery)
        {
            this.serviceDiscovery = serviceDiscovery;
        }

        /// <inheritdoc/>
        public async Task<global::System.Uri> GetAccountRegistrationUrl()
        {
            return await serviceDiscovery
                .GetBrowserUrlForService(ServiceIdentifierConstants.AccountRegistrationServiceIdentifier)
                .ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task<global::System.Uri> GetAccountRecoveryUrl()
        {
            return await serviceDiscovery
                .GetBrowserUrlForService(ServiceIdentifierConstants.AccountRecoveryServiceIdentifier)
                .ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task<global::System.Uri> GetChangeUserDataUrl()
        {
            return await serviceDiscovery
                .GetBrowserUrlForService(ServiceIdentifierConstants.ChangeUserDataServiceIdentifier)
                .ConfigureAwait(false);
        }
    }
}
