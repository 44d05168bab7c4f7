/*
 * Supplies a machine-type picker for the current machine profile. The list of types is loaded from
 * the machine-profile service, and each type becomes an item that is marked selected when it
 * matches the machine type of the current profile's spreader.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.ViewModels.ItemSelection;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.MachineProfileCreation;
using Xamarin.Essentials.Interfaces;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    public class SelectMachineTypeFieldViewModel : SelectValueFieldViewModel<SpreaderMachineType>
    {
        private readonly IMachineProfileService _machineProfileService;
        private readonly ICurrentMachineProfileStateMachine _currentMachineProfileStateMachine;

        public SelectMachineTypeFieldViewModel( 
            IMachineProfileService machineProfileService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine,
            IOverlayService overlayService,
            IMainThread mainThread, 
            string description = null) 
            : base(overlayService, mainThread, description)
        {
            _machineProfileService = machineProfileService;
            _currentMachineProfileStateMachine = currentMachineProfileStateMachine;
            Placeholder = AppResources.MachineProfileMachineTypeSelect;
        }
        
        public override async Task<IList<SpreaderMachineType>> LoadValues()
        {
            // Because of ConfigureAwait(false), the code after the await may run off the UI
            // thread; the base class receives IMainThread for any work that must run on the UI
            // thread.
            return await _machineProfileService.GetSpreaderMachineTypes().ConfigureAwait(false);
        }

        public override SelectValueItemViewModel CreateItemViewModel(SpreaderMachineType value)
        {
            // Types are compared by their machineType value, not by reference, and the displayed
            // label is the type's name.
            var isSelected = _currentMachineProfileStateMachine.GetCurrentProfile().spreader.machineType == value.machineType;
            return new SelectValueItemViewModel(value.name, isSelected);
        }
    }
}
