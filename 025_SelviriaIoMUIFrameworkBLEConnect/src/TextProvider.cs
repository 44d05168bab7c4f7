/*
 * Chooses the localized texts for the connection steps by matching step type and state against
 * ordered switch arms, where the first matching arm wins. StepViewModelMapper calls MessageForStep
 * and StepButtonText for every non-Pending step, and NextButtonLabel gives the label of the
 * flow-level action. Any type and state combination that no arm covers yields an empty string.
 */
using Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps;
using Selviria.IoM.UIFramework.BLE.Resources;
using System.Globalization;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    internal sealed class TextProvider : ITextProvider
    {
        /// <summary>
        /// Coupling steps show Cancel while active, matching the step button of
        /// AdvertisementUpdatingConnectStep that cancels its activation. The three check steps show
        /// their own fix-it text once failed. Any other IStepUserInteractable step, in any state
        /// not caught earlier, gets the generic More text.
        /// </summary>
        public string StepButtonText(IStep step)
        {
            StepState state = step.State;

            // Example: a successful BluetoothActiveCheckStep misses its Failed arm and lands on
            // the IStepUserInteractable arm, because its explicit interface members prove it
            // implements that interface. The mapper then sets its ButtonCommand to null, since
            // Available is false outside Failed.
            string text = step switch
            {
                _ when step is ICouplingStep && state == StepState.Active =>
                    Translations.BleConnectionStep_Cancel,

                _ when step is BluetoothActiveCheckStep && state == StepState.Failed =>
                    Translations.BleConnectionStep_BluetoothCheck_Failed_StepButton,

                _ when (step is BluetoothPermissionStep) && state == StepState.Failed =>
                    Translations.BleConnectionStep_BluetoothPermission_Failed_StepButton,

                _ when step is LocationServiceActiveCheckStep && state == StepState.Failed =>
                    Translations.BleConnectionStep_LocationPermissionCheck_Failed_StepButton,

                _ when step is IStepUserInteractable =>
                    Translations.BleConnectionStep_MoreButton,

                _ => string.Empty
            };

            return text;
        }

        /// <summary>
        /// Both connect step types share the companion pairing failure label when failed. A failed
        /// SelectPeripheralStep gets Retry. SummaryStep labels depend on its state and
        /// FailureResolutionTitle. Any other IGlobalUserInteractable step gets Continue in every
        /// state.
        /// </summary>
        public string NextButtonLabel(IStep step)
        {
            // Example: a failed SummaryStep with a non-null FailureResolutionTitle skips the
            // null-title arm and the Successful arm, then reaches the typed summary arm and
            // returns that title.
            StepState state = step.State;

            // Order matters. A failed SummaryStep gets the generic range label only when the
            // connection check gave no resolution title; otherwise the FailureResolutionTitle arm
            // below shows it.
            string label = step switch
            {
                _ when step is CompanionDevicePairingAwareConnectStep && state == StepState.Failed =>
                    Translations.BleConnectionStep_CompanionDevicePairing_Failed_ButtonText,

                _ when step is AdvertisementUpdatingConnectStep && state == StepState.Failed =>
                    Translations.BleConnectionStep_CompanionDevicePairing_Failed_ButtonText,

                _ when step is SelectPeripheralStep && state == StepState.Failed =>
                    Translations.BleConnectionStep_Retry,

                _ when step is SummaryStep { FailureResolutionTitle: null } && state == StepState.Failed =>
                    Translations.BleConnectionStep_Summary_Failed_Range_ButtonText,

                _ when step is SummaryStep && state == StepState.Successful =>
                    Translations.BleConnectionStep_Summary_Successful_ButtonText,

                SummaryStep summary when state == StepState.Failed =>
                    summary.FailureResolutionTitle ?? Translations.BleConnectionStep_Summary_Failed_ButtonText,

                _ when step is IGlobalUserInteractable =>
                    Translations.BleConnectionStep_Continue,

                _ => string.Empty
            };

            return label;
        }

        /// <summary>
        /// Most step types have one arm for each of Active, Successful and Failed.
        /// ConfirmCouplingModeEnabledStep and ConfirmInMachineRangeStep show a single text in every
        /// state. SelectPeripheralStep and both connect steps keep their Active text once
        /// Successful.
        /// </summary>
        public string MessageForStep(IStep step)
        {
            StepState state = step.State;

            // For DisplaySelectedPeripheralStep, the Failed arm comes first, so the untyped arm
            // after it takes every other state and formats PeripheralName into the template using
            // the current culture. For a successful SummaryStep, the arm formats its
            // PeripheralName. For a failed SummaryStep, it shows FailureMessage when set and the
            // range message otherwise.
            string message = step switch
            {
                _ when step is BluetoothPermissionStep && state == StepState.Active =>
                    Translations.BleConnectionStep_BluetoothPermission,

                _ when step is BluetoothPermissionStep && state == StepState.Successful =>
                    Translations.BleConnectionStep_BluetoothPermission_Successful,

                _ when step is BluetoothPermissionStep && state == StepState.Failed =>
                    Translations.BleConnectionStep_BluetoothPermission_Failed,

                _ when step is BluetoothActiveCheckStep && state == StepState.Active =>
                    Translations.BleConnectionStep_BluetoothCheck_Active,

                _ when step is BluetoothActiveCheckStep && state == StepState.Failed =>
                    Translations.BleConnectionStep_BluetoothCheck_Failed,

                _ when step is BluetoothActiveCheckStep && state == StepState.Successful =>
                    Translations.BleConnectionStep_BluetoothCheck_Successful,

                _ when step is ConfirmCouplingModeEnabledStep =>
                    Translations.BleConnectionStep_CouplingMode,

                _ when step is ConfirmInMachineRangeStep =>
                    Translations.BleConnectionStep_MachineInRange,

                _ when step is SelectPeripheralStep && (state == StepState.Active || state == StepState.Successful) =>
                    Translations.BleConnectionStep_SelectPeripheral_Active,

                _ when step is SelectPeripheralStep && state == StepState.Failed =>
                    Translations.BleConnectionStep_SelectPeripheral_Failed,

                DisplaySelectedPeripheralStep when state == StepState.Failed =>
                    Translations.BleConnectionStep_SelectedPeripheral_Failed,

                DisplaySelectedPeripheralStep peripheral =>
                    string.Format(CultureInfo.CurrentCulture, Translations.BleConnectionStep_SelectedPeripheral_Successful, peripheral.PeripheralName),

                _ when step is LocationServiceActiveCheckStep && state == StepState.Active =>
                    Translations.BleConnectionStep_LocationPermissionCheck_Active,

                _ when step is LocationServiceActiveCheckStep && state == StepState.Failed =>
                    Translations.BleConnectionStep_LocationPermissionCheck_Failed,

                _ when step is LocationServiceActiveCheckStep && state == StepState.Successful =>
                    Translations.BleConnectionStep_LocationPermissionCheck_Successful,

                _ when step is CompanionDevicePairingAwareConnectStep && (state == StepState.Active || state == StepState.Successful) =>
                    Translations.BleConnectionStep_CompanionDevicePairing_Active,

                _ when step is CompanionDevicePairingAwareConnectStep && state == StepState.Failed =>
                    Translations.BleConnectionStep_CompanionDevicePairing_Failed,

                _ when step is AdvertisementUpdatingConnectStep && (state == StepState.Active || state == StepState.Successful) =>
                    Translations.BleConnectionStep_CompanionDevicePairing_Active,

                _ when step is AdvertisementUpdatingConnectStep && state == StepState.Failed =>
                    Translations.BleConnectionStep_CompanionDevicePairing_Failed,

                _ when step is SummaryStep && state == StepState.Active =>
                    Translations.BleConnectionStep_Summary_Active,

                _ when step is SummaryStep { FailureMessage: null } && state == StepState.Failed =>
                    Translations.BleConnectionStep_Summary_Failed_Range,

                SummaryStep summary when state == StepState.Successful =>
                    string.Format(CultureInfo.CurrentCulture, Translations.BleConnectionStep_Summary_Successful, summary.PeripheralName),

                SummaryStep summary when state == StepState.Failed =>
                    summary.FailureMessage ?? Translations.BleConnectionStep_Summary_Failed,

                _ => string.Empty
            };

            // An unlisted step type, or a listed one in a state no arm names, such as Pending,
            // returns an empty message.
            return message;
        }
    }
}
