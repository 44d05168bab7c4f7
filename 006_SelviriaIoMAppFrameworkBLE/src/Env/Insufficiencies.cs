using Selviria.IoM.AppFramework.BLE.Precondition.PlatformSettings;

namespace Selviria.IoM.AppFramework.BLE.Env;

/// <summary>
/// An insufficiency the user resolves in the platform settings of one service; resolving asks the
/// platform to enable that service.
/// </summary>
internal abstract class PlatformServiceInsufficiency : IInsufficiency
{
    private readonly IPlatformSettingsService platformSettingsService;
    private readonly PlatformServiceName service;

    protected PlatformServiceInsufficiency(IPlatformSettingsService platformSettingsService, PlatformServiceName service)
    {
        this.platformSettingsService = platformSettingsService;
        this.service = service;
    }

    public Task<bool> TryToResolve() => platformSettingsService.RequestEnableServiceAsync(service);
}

internal sealed class BleDisabledInsufficiency : PlatformServiceInsufficiency, IBluetoothInsufficiency
{
    public BleDisabledInsufficiency(IPlatformSettingsService platformSettingsService) : base(platformSettingsService, PlatformServiceName.BLUETOOTH) { }
}

internal sealed class BleUnauthorizedInsufficiency : PlatformServiceInsufficiency, IBluetoothInsufficiency
{
    public BleUnauthorizedInsufficiency(IPlatformSettingsService platformSettingsService) : base(platformSettingsService, PlatformServiceName.PERMISSIONS) { }
}

/// <summary>
/// No usable bluetooth feature; only the general settings are left to show.
/// </summary>
internal sealed class BleUnavailableInsufficiency : PlatformServiceInsufficiency, IBluetoothInsufficiency
{
    public BleUnavailableInsufficiency(IPlatformSettingsService platformSettingsService) : base(platformSettingsService, PlatformServiceName.GENERAL) { }
}

internal sealed class LocationDisabledInsufficiency : PlatformServiceInsufficiency, ILocationInsufficiency
{
    public LocationDisabledInsufficiency(IPlatformSettingsService platformSettingsService) : base(platformSettingsService, PlatformServiceName.LOCATION) { }
}
