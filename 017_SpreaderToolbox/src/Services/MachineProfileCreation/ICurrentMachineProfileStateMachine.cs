using System;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;

namespace SpreaderToolbox.Services.MachineProfileCreation
{
    /// <summary>
    /// This state machine represents a device in createion of machine profiles. 
    /// The state machine holds the current state of the device, proceeding to the following state of the device
    /// or jumping to an arbitrary state of the device.
    /// </summary>
    public interface ICurrentMachineProfileStateMachine
    {
        /// <summary>
        /// Creates the step indicator view model
        /// </summary>
        IStepIndicatorViewModel CreateStepIndicatorViewModel(string description);
        /// <summary>
        /// Clears profile
        /// </summary>
        void Clear();
        /// <summary>
        /// Reset to the steps
        /// </summary>
        string ResetToStep(int step);
        /// <summary>
        /// Update the profile with action
        /// </summary>
        void Update(Action<MachineProfile> action);
        /// <summary>
        /// Get the current profile
        /// </summary>
        MachineProfile GetCurrentProfile();
        /// <summary>
        /// Get to the next step 
        /// </summary>
        string NextStep(MachineProfile profile = null);
        /// <summary>
        /// Set the current profile and go to  the next step.
        /// </summary>
        string NextStep(Action<MachineProfile> action);
        /// <summary>
        /// Get the previous step.
        /// </summary>
        string PreviousStep();
        /// <summary>
        /// Set the MachineProfile.
        /// </summary>
        void SetProfile(MachineProfile profile);
    }
}
