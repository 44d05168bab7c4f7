namespace Selviria.IoM.AppFramework.BLE;

/// <summary>
/// Marks a class that still has to be migrated, with the reason why.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = false)]
internal sealed class NeedsMigrationAttribute : Attribute
{
    public NeedsMigrationAttribute(string reason)
    {
        Reason = reason;
    }

    public string Reason { get; }
}
