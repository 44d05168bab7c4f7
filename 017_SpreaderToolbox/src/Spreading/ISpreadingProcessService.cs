using System.Threading;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Spreading.Models;

namespace SpreaderToolbox.Spreading
{
    /// <summary>
    /// Manages the current critical pre spreading steps requires to start the actual spread, such as updating, setting
    /// or resetting the current spread process of a machine.
    /// </summary>
    public interface ISpreadingProcessService
    {
        /// <summary>
        /// Sets an existing diary in the cloud as the current spread process for a machine's calibration aid.
        /// </summary>
        /// <param name="diaryId">The spread diary's unique identifier.</param>
        /// <param name="machineNumber">The machine's unique machine number</param>
        /// <param name="cancellationToken">An optional token to be ignored if operations are no longer necessary.</param>
        Task<CurrentSpreadProcessChange> SetCurrentSpreadProcess(string machineNumber, string diaryId, CancellationToken cancellationToken);
        
        /// <summary>
        /// Updates an existing diary in the cloud as the new current spread process for a machine's calibration aid.
        /// </summary>
        /// <param name="diaryId">The spread diary's unique identifier.</param>
        /// <param name="machineNumber">The machine's unique machine number</param>
        /// <param name="cancellationToken">An optional token to be ignored if operations are no longer necessary.</param>
        Task<CurrentSpreadProcessChange> UpdateCurrentSpreadProcess(string machineNumber, string diaryId, CancellationToken cancellationToken);
    }
}
