/*
 * Declares adding and removing hooks under a hook type, given as a generic argument or a Type, and
 * fetching the hook collection for that type.
 */
using System;

namespace Selviria.IoM.AppFramework.Core.Hooking {
    public interface IHookRegistry {
        void Register<THookType>(IHook hook);
        void Register(Type hookType, IHook hook);

        void Unregister<THookType>(IHook hook);
        void Unregister(Type hookType, IHook hook);

        IHookCollection CollectionFor<THookType>();
        IHookCollection CollectionFor(Type hookType);
    }
}
