/*
 * Profile operations fall into three groups. The first is asynchronous create, read, update and
 * delete of MachineProfile objects. The second is the data gathered while a profile is being
 * built, each kind with its own get, save and remove members: machine type data, spreader discs,
 * working widths, boundary spreader system and features. The third is the in-memory current
 * profile, with get, set and reset. FinishProfileCreationProcess closes the creation flow.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Models.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SpreaderToolbox.DependencyServices.ModelServiceInterfaces
{
    public interface IProfileService
    {
        Task<MachineProfile> CreateProfile(MachineProfile pObject);

        Task<MachineProfile> UpdateProfile(MachineProfile pObject);

        /// <summary>
        /// The filter is an expression tree rather than a delegate, so an implementation can
        /// inspect or translate it. It defaults to null.
        /// </summary>
        Task<IEnumerable<MachineProfile>> GetMachineProfiles(Expression<Func<MachineProfile, bool>> filter = null);

        Task<MachineProfile> GetOneById(string id);

        Task DeleteMachineProfile(MachineProfile pObject);

        void SaveMachineTypeData(MachineTypeProfileData machineProfileData);

        MachineTypeProfileData GetMachineTypeData();

        void RemoveMachineProfileData();

        Task<ObservableCollection<SpreaderMachineType>> GetSpreaderMachineTypes();

        /// <summary>
        /// forceSync defaults to false; callers pass true to request a fresh sync.
        /// </summary>
        Task<ObservableCollection<CustomDiscItem>> GetAvailableSpreaderDiscs(bool forceSync = false);

        void SaveSpreaderDiscs(List<CustomDiscItem> spreaderDiscs);

        void RemoveSpreaderDiscs();

        ObservableCollection<MachineProfileListViewItem> GetAvailableWorkingWidths();

        void SaveWorkingWidths(List<MachineProfileListViewItem> workingWidths);

        void RemoveWorkingWidths();

        string GetSelectedMeasurementUnit();

        Task<ObservableCollection<MachineProfileListViewItem>> GetBoundarySpreaderSystems();

        /// <summary>
        /// Unlike the other save members, this one takes a single item and is asynchronous.
        /// </summary>
        Task SaveBoundarySpreaderSystem(MachineProfileListViewItem system);

        void RemoveBoundarySpreaderSystem();

        Task<ObservableCollection<MachineProfileListViewItem>> GetAvailableFeatures();

        Task FinishProfileCreationProcess();

        MachineProfile GetCurrentMachineProfile();

        void SetCurrentMachineProfile(MachineProfile profile);

        void ResetCurrentMachineProfile();

        List<string> GetSelectedFeatures();

        /// <summary>
        /// Features are saved asynchronously as list items but read back through
        /// GetSelectedFeatures as plain strings.
        /// </summary>
        Task SaveFeatures(List<MachineProfileListViewItem> features);
    }
}
