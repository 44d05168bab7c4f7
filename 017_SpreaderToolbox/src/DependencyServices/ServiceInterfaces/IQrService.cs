using System.Threading.Tasks;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IQrService
    {
        /// <summary>
        /// Returns the scanned text once scanning completes.
        /// </summary>
        Task<string> ScanAsync();
    }
}
