using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SpreaderToolbox.Models.Intern.EnhancedCommonTypes;

namespace SpreaderToolbox.DependencyServices.ModelServiceInterfaces
{
    /// <summary>
    /// Interface for machineType information, should be the contact point for all model actions regarding machineType.
    /// </summary>
    public interface IMachineTypeModelService
    {
        /// <summary>
        /// Gets the machine type information from storage. Optional forces the sync.
        /// </summary>
        /// <param name="machineType">Type of the machine.</param>
        /// <param name="forceSync">If set to <c>true</c> [force synchronization].</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Specific machine type sets (default, sets[]).</returns>
        Task<MachineTypeSetEnhanced> GetMachineTypeSet(string machineType, bool forceSync = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets all machine type sets available, or <c>null</c> if there is no data available.
        /// </summary>
        /// <returns>All machine type sets or <c>null</c> if there are no machine type sets available.</returns>
        Task<IEnumerable<MachineTypeSetEnhanced>> GetAllMachineTypes();

        /// <summary>
        /// Adds a new machine type set.
        /// </summary>
        /// <param name="machineTypeSetEnhanced">The machine type set enhanced.</param>
        /// <param name="overrideOld">if set to <c>true</c> an existing, old machine type set will be replaced; The operation will be ignored otherwise.</param>
        Task InsertMachineTypeSet(MachineTypeSetEnhanced machineTypeSetEnhanced, bool overrideOld = false);

        /// <summary>
        /// Tries to delete the machine type.
        /// </summary>
        /// <param name="id">The identifier.</param>
        Task DeleteMachineTypeById(string id);
    }
}
