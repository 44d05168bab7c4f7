/*
 * Creates a user, or returns an existing one's id, and looks users up by id.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using System.Threading.Tasks;

namespace SpreaderToolbox.DependencyServices.ModelServiceInterfaces
{
    public interface IUserService
    {
        Task<string> CreateNewUserOrGetId(string name, string password);
        Task<User> GetUserById(string id);
    }
}
