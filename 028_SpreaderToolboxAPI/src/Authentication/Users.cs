/*
 * Provides the default credentials sent for authentication. Each read of Default builds a new
 * User.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

namespace SpreaderToolbox.API.Authentication
{
    public static class Users
    {
        public static User Default => new User()
        {
            userName = "<user-name>",
            passwort = "<password>",
        };


    }
}
