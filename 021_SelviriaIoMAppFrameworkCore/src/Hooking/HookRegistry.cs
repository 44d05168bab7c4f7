using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Selviria.IoM.AppFramework.Core.Hooking
{
    /// <summary>
    /// Keeps the hooks per hook type; a collection taken from it is a snapshot.
    /// </summary>
    public sealed class HookRegistry : IHookRegistry
    {
        private ImmutableDictionary<Type, ImmutableList<IHook>> hooks = ImmutableDictionary<Type, ImmutableList<IHook>>.Empty;

        public void Register<THookType>(IHook hook) => Register(typeof(THookType), hook);

        /// <summary>
        /// AddOrUpdate retries against the latest dictionary, so concurrent registrations are not
        /// lost. Registering the same hook twice lists it twice, and it is then triggered twice.
        /// </summary>
        public void Register(Type hookType, IHook hook) =>
            ImmutableInterlocked.AddOrUpdate(ref hooks, hookType, _ => ImmutableList.Create(hook), (_, list) => list.Add(hook));

        public void Unregister<THookType>(IHook hook) => Unregister(typeof(THookType), hook);

        /// <summary>
        /// Remove drops only the first occurrence. Unregistering under a type with no entry leaves
        /// an empty list there.
        /// </summary>
        public void Unregister(Type hookType, IHook hook) =>
            ImmutableInterlocked.AddOrUpdate(ref hooks, hookType, _ => ImmutableList<IHook>.Empty, (_, list) => list.Remove(hook));

        public IHookCollection CollectionFor<THookType>() => CollectionFor(typeof(THookType));

        /// <summary>
        /// Takes the list as it is now. Later registrations do not reach a collection already
        /// handed out.
        /// </summary>
        public IHookCollection CollectionFor(Type hookType) =>
            new HookCollection(hooks.TryGetValue(hookType, out var list) ? list : ImmutableList<IHook>.Empty);

        private sealed class HookCollection : IHookCollection
        {
            private readonly ImmutableList<IHook> hooks;

            public HookCollection(ImmutableList<IHook> hooks) => this.hooks = hooks;

            /// <summary>
            /// Triggers every hook that takes a <typeparamref name="TParam"/>; the others are skipped.
            /// </summary>
            public void Trigger<TParam>(TParam parameter)
            {
                // Hooks run in registration order. An exception from one hook stops the ones after
                // it.
                foreach (var hook in hooks)
                {
                    if (hook is IHook<TParam> typed)
                    {
                        typed.Trigger(parameter);
                    }
                }
            }

            public IEnumerator<IHook> GetEnumerator() => hooks.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
