/*
 * Declares an observer contract with one parameterless change-notification callback.
 */
namespace Selviria.IoM.AppFramework.BLE.Android.Precondition
{
    interface IStateChangedObserver
    {
        /// <summary>
        /// Carries no data, so implementers must read the current state themselves.
        /// </summary>
        void NotifyStateChanged();
    }
}
