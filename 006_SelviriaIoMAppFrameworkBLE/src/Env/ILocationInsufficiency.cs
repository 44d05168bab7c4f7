namespace Selviria.IoM.AppFramework.BLE.Env;

/// <summary>
/// A shortcoming of the location service the platform needs for scanning.
/// </summary>
public interface ILocationInsufficiency : IInsufficiency
{
}
