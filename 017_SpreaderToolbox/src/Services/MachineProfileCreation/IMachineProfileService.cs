/*
 * Declares the steps for building a MachineProfile: listing machine types, discs, working widths,
 * boundary spreader systems and features, saving or removing selections, and finishing. Every
 * method except GetSpreaderMachineTypes takes the profile being built. The interface itself does
 * not enforce any order of calls.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Models.UI;

namespace SpreaderToolbox.Services.MachineProfileCreation
{
    /// <summary>
    /// This service manages the creation of a machine profile, beginning with the selection of a machine type, to finally saving.
    /// </summary>
    public interface IMachineProfileService
    {
        Task<ObservableCollection<SpreaderMachineType>> GetSpreaderMachineTypes();

        /// <summary>
        /// forceSync defaults to false and the token to CancellationToken.None, so a plain call
        /// cannot be cancelled.
        /// </summary>
        Task<IEnumerable<CustomDiscItem>> GetAvailableSpreaderDiscs(MachineProfile profile, bool forceSync = false, CancellationToken cancellationToken = default );

        IList<MachineProfileListViewItem> GetAvailableWorkingWidths(MachineProfile profile);

        string GetSelectedMeasurementUnit(MachineProfile profile);

        Task<IEnumerable<MachineProfileListViewItem>> GetBoundarySpreaderSystems(MachineProfile profile);

        Task<MachineProfile> SaveBoundarySpreaderSystem(MachineProfile profile, MachineProfileListViewItem system);

        /// <summary>
        /// Unlike SaveBoundarySpreaderSystem, removal is synchronous and returns the profile
        /// directly.
        /// </summary>
        MachineProfile RemoveBoundarySpreaderSystem(MachineProfile profile);

        Task<IEnumerable<MachineProfileListViewItem>> GetAvailableFeatures(MachineProfile profile);

        Task<MachineProfile> FinishProfileCreationProcess(MachineProfile profile);

        IEnumerable<string> GetSelectedFeatures(MachineProfile profile);

        Task<MachineProfile> SaveFeatures(MachineProfile profile, List<MachineProfileListViewItem> features);
    }
}
