namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps
{
    /// <summary>
    /// Checks of the phone (Bluetooth, location) an app failure goes back to; its step button
    /// resolves what the check found.
    /// </summary>
    internal interface IInitialChecksStep : IStep, IStepUserInteractable
    {
    }

    /// <summary>
    /// Finds the machine; a machine failure after it goes back to it.
    /// </summary>
    internal interface IPeripheralDiscoveringStep : IStep
    {
    }

    /// <summary>
    /// Connects to the machine; while active it can be cancelled.
    /// </summary>
    internal interface ICouplingStep : IStep
    {
    }

    /// <summary>
    /// Waits for the user to confirm a state of the machine.
    /// </summary>
    internal interface IConfirmStateStep : IStep
    {
    }
}
