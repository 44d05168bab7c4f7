/*
 * Groups the OAuth2 server endpoints and the account pages for registration, password recovery and
 * user-data changes, each as a read-only Uri.
 */
using System;

namespace Selviria.IoM.AppFramework.Authentication.Configuration
{
    public interface IEndpointConfiguration
    {
        Uri AuthorizationEndpoint { get; }

        Uri AccessTokenEndpoint { get; }

        Uri ProfileEndpoint { get; }

        Uri AccountRegistrationUrl { get; }

        Uri PasswordRecoveryUrl { get; }

        Uri ChangeUserDataUrl { get; }
    }
}
