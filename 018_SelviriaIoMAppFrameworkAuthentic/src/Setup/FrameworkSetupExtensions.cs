/*
 * Extension entry point that wraps a core FrameworkSetup in an AuthenticationFrameworkSetup,
 * applies the given configuration and returns the result of SetupAuthenticationSupport. A null
 * setup throws ArgumentNullException before anything is wrapped.
 */
using System;
using Selviria.IoM.AppFramework.Authentication.Configuration;
using Selviria.IoM.AppFramework.Core.Setup;

namespace Selviria.IoM.AppFramework.Authentication.Setup
{
    public static class FrameworkSetupExtensions
    {
        public static AuthenticationFrameworkSetup WithAuthentication(this FrameworkSetup setup, IAuthenticationConfiguration authenticationConfiguration)
        {
            if (setup == null)
                throw new ArgumentNullException(nameof(setup));
            return new AuthenticationFrameworkSetup(setup).SetupAuthenticationSupport(authenticationConfiguration);
        }
    }
}
