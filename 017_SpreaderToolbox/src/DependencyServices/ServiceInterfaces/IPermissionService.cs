/*
 * Declares one asynchronous camera permission request that reports its outcome as a bool.
 */
using System.Threading.Tasks;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IPermissionService
    {
        public Task<bool> RequestCameraPermission();
    }
}
