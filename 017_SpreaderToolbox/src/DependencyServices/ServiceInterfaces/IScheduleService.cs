/*
 * Declares one asynchronous, parameterless operation that restructures the machine profile.
 */
using System.Threading.Tasks;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IScheduleService
    {
        public Task ReStructMachineProfile();
    }
}
