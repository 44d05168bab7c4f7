/*
 * Result codes for a configuration. GENERAL_ERROR is pinned to 0xff, while the others take 0, 1
 * and 2.
 */
namespace Zenvabex.API.Uds.Tools.Configurator
{
    public enum CONFIG_RESULT
    {
        OK,
        NO_ECU_TYPE_MATCH,
        CONFIG_ERROR,
        GENERAL_ERROR = 0xff
    }
}
