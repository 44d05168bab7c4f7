/*
 * Supplies a default User with a fixed user name and password.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

namespace SpreaderToolbox.Synchronization.Models {
    public static class Users {
        /// <summary>
        /// The getter is expression-bodied, so each access builds a new User.
        /// </summary>
        public static User Default => 
            new User {
                userName = "<user-name>",
                passwort = "<password>"
            };
    }
}
