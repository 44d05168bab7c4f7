/*
 * Contract for checking and requesting Bluetooth permissions, with platform requirement flags and
 * a granted event.
 */
namespace Selviria.IoM.AppFramework.BLE.Permissions;

public interface IBluetoothPermissionService
{
    event EventHandler? PermissionGranted;
    bool PlatformNeedsToAskForPermission { get; }
    bool PlatformNeedsLocationService { get; }
    bool ArePermissionsGranted { get; }

    Task<bool> CheckAndRequestPermission();
}
