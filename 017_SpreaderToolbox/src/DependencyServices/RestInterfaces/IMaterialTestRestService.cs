/*
 * Declares one asynchronous REST lookup that returns the MaterialTest for a string id.
 */
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;

namespace SpreaderToolbox.DependencyServices.RestInterfaces
{
    public interface IMaterialTestRestService
    {
        public Task<MaterialTest> GetOneObjectByMaterial(string id);
    }
}
