/*
 * Feature name constants whose string values equal their own identifiers.
 */
namespace Selviria.IoM.AppFramework.BLE.Connection;

internal sealed class FeatureName
{
    public const string CANBUS         = nameof(CANBUS);
    public const string COMMANDCHANNEL = nameof(COMMANDCHANNEL);
}
