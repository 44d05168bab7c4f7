using SpreaderToolbox.Synchronization.Data;
using System;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Synchronization.Models;
using System.Linq;

namespace SpreaderToolbox.Services.ModelServices
{
    using User = Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.User;
    /// <summary>
    /// Class for handling CRUD processes for user. 
    /// </summary>
    public class UserService : DependencyServices.ModelServiceInterfaces.IUserService
    {
        private readonly DependencyServices.ServiceInterfaces.ILogger logger;

        private readonly IDatabaseRegistry databaseRegistry;
        public UserService(DependencyServices.ServiceInterfaces.ILogger logger, IDatabaseRegistry databaseRegistry)
        {
            this.logger = logger;
            this.databaseRegistry = databaseRegistry;
        }

        /// <summary>
        /// Creates new user within DB or return the id if the profile already exists
        /// </summary>
        /// <param name="name">Username</param>
        /// <param name="password">User password</param>
        /// <returns>id of the profile (empty if error occured)</returns>
        public async Task<string> CreateNewUserOrGetId(string name, string password)
        {
            try
            {
                var collection = databaseRegistry.GetOrOpenCollection<User>(ContentGroup.Basic);
                // is existing?
                // The password is compared here, not in the query: the database collation ignores case.
                var result = (await collection.FindAsync(u => u.userName.Equals(name, StringComparison.OrdinalIgnoreCase))
                    .ConfigureAwait(false)).Where(u => u.passwort == password).ToArray();

                // The name match ignores case and the password match is exact and ordinal. When
                // several users match, the first one wins.
                if (result.Any())
                {
                    return result.First()?.id;
                }

                // A known name with a different password matches nothing, so another user with
                // that name is created.
                User user = new User
                {
                    userName = name,
                    passwort = password,
                    author = "app",
                    createdAt = DateTime.Now,
                    id = Guid.NewGuid().ToString(),
                    diaryIds = new global::System.Collections.Generic.List<string>(),
                    machineProfilesIds = new global::System.Collections.Generic.List<string>(),
                    materialTestIds = new global::System.Collections.Generic.List<Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies.MaterialFavorite>(),
                    revision = 0,
                    notes = new global::System.Collections.Generic.List<Selviria.SelmeRo.CommonTypes.Public.Common.Note>(),
                    customerRequestsIds = new global::System.Collections.Generic.List<string>()
                };

                await collection.InsertAsync(user).ConfigureAwait(false);

                return user.id;
            }
            catch (Exception ex)
            {
                // Any failure is logged and returns an empty string instead of throwing, so
                // callers must check for empty.
                logger.WriteLineTime("Error : " + DateTime.Now.ToString() + " || " + "Error occured in CreateProfile, ProfileService || Error-Message: " + ex.Message + " || Stacktrace: " + ex.StackTrace);
                return string.Empty;
            }

        }


        /// <summary>
        /// Finds a user by id
        /// </summary>
        /// <param name="id">Value to search for</param>
        /// <returns>Task containing the user</returns>
        public Task<User> GetUserById(string id)
        {
            // A null id returns any one stored user rather than failing.
            var collection = databaseRegistry.GetOrOpenCollection<User>(ContentGroup.Basic);
            if(id == null)
            {
                return collection.FindOneAsync(_ => true);
            }
            return collection.FindByIdAsync(id);
        }

        /// <summary>
        /// Delete all material favorites from user
        /// </summary>
        /// <param name="id">User to edit</param>
        /// <returns></returns>
        public async Task DeleteAllMaterialFavorites(string id)
        {
            // An unknown id returns without writing anything.
            var user = await GetUserById(id).ConfigureAwait(false);
            if(user is null)
            {
                return;
            }
            // Replaces the list instead of clearing it; the whole user record is then written
            // back.
            user.materialTestIds = new global::System.Collections.Generic.List<Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies.MaterialFavorite>();
            
            var collection = databaseRegistry.GetOrOpenCollection<User>(ContentGroup.Basic);
            await collection.UpdateAsync(user).ConfigureAwait(false);
        }
    }
}
