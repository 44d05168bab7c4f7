/*
 * A set of hooks that can be enumerated and triggered as one with a typed parameter.
 */
using System.Collections.Generic;

namespace Selviria.IoM.AppFramework.Core.Hooking
{
    public interface IHookCollection : IEnumerable<IHook>
    {
        void Trigger<TParam>(TParam parameter);
    }
}
