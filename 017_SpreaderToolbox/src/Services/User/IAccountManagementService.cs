/*
 * Asynchronously provides Uris for account registration, account recovery and user data changes,
 * each through a separate call.
 */
using System;
using System.Threading.Tasks;

namespace SpreaderToolbox.Services.User
{
    /// <summary>
    /// Service for account management.
    /// </summary>
    public interface IAccountManagementService
    {
        Task<Uri> GetAccountRegistrationUrl();
        
        Task<Uri> GetAccountRecoveryUrl();
        
        Task<Uri> GetChangeUserDataUrl();
    }
}
