/*
 * Names the configurator kinds and the factory that builds an IUdsConfigurator for a requested
 * kind.
 */
namespace Zenvabex.API.Uds.Tools.Configurator
{
    public enum UdsConfiguratorType
    {
        Selviria,
        Jalnonix
    }
    public interface IUdsConfiguratorFactory
    {
        IUdsConfigurator CreateConfigurator(UdsConfiguratorType configuratorType);
    }
}
