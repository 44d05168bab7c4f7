namespace Selviria.IoM.AppFramework.CAN.Setup;

/// <summary>
/// Delegate for the CAN driver configuration methods of the J1939 bus.
/// </summary>
public delegate void CanDriverConfigurator(Zenvabex.API.Can.ICanDriverConfiguration driverConfigurator);
