/*
 * Exposes a readable and writable TapLockVars property.
 */
using SpreaderToolbox.Models.Intern;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface ITapLock
    {
        TapLockVars TapLockVars { get; set; }
    }
}
