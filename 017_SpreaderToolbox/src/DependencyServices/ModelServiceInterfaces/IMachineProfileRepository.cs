/*
 * Contract for asynchronous machine profile storage: create, update, insert, fetch by id, filter
 * with an optional expression, delete, and observe all profiles. Insert reports success as a bool;
 * create and update return the profile.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SpreaderToolbox.DependencyServices.ModelServiceInterfaces
{
    public interface IMachineProfileRepository
    {
        Task<MachineProfile> CreateProfile(MachineProfile pObject);
        Task<MachineProfile> UpdateProfile(MachineProfile pObject);
        Task<bool> InsertProfile(MachineProfile pObject);
        Task<IEnumerable<MachineProfile>> GetMachineProfiles(Expression<System.Func<MachineProfile, bool>> filter = null);
        Task<MachineProfile> GetOneById(string id);

        Task DeleteMachineProfile(MachineProfile pObject);
        Task StartObservingAllProfiles();
    }
}
