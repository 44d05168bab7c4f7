/*
 * Keeps at most one connection of type T per J1939Name and delegates creating and disposing it to
 * the IConnectionLifecycle passed in. All four operations share one AsyncLock: Get takes it
 * asynchronously and the others take it synchronously. The lifecycle's Open and Close calls
 * therefore run while the lock is held, so those calls must not re-enter this registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvabex.API.J1939;
using Nito.AsyncEx;

namespace RalroRex.TransportProtocol
{
    /// <summary>Registry for Connection instances.</summary>
    internal sealed class OpenConnections<T>
        where T : class, IDisposable
    {
        private readonly Dictionary<J1939Name, T> connections;
        private readonly AsyncLock lck;
        private readonly IConnectionLifecycle<T> lifecycle;

        public OpenConnections(IConnectionLifecycle<T> lifecycle)
        {
            connections = new Dictionary<J1939Name, T>();
            lck = new AsyncLock();
            this.lifecycle = lifecycle;
        }

        /// <summary>
        /// Returns null when no connection is registered for the name.
        /// </summary>
        public async System.Threading.Tasks.Task<T> Get(J1939Name name)
        {
            using (var l = await lck.LockAsync().ConfigureAwait(false))
            {
                return connections.TryGetValue(name, out var c) ? c : null;
            }
        }

        /// <summary>
        /// A name that is already registered yields false with a null connection, and no second
        /// Open is made. The new connection is stored only after lifecycle.Open returns, so if Open
        /// throws, nothing is registered.
        /// </summary>
        public bool TryOpen(J1939Name name, out T connection)
        {
            using (lck.Lock())
                if (connections.ContainsKey(name))
                {
                    connection = null;
                    return false;
                }
                else
                {
                    connection = lifecycle.Open(name);
                    connections[name] = connection;
                    return true;
                }
        }

        public bool Close(J1939Name name)
        {
            using (lck.Lock())
                if (!connections.TryGetValue(name, out var connection))
                {
                    return false;
                }
                else
                {
                    // The entry is removed only after lifecycle.Close returns, so if Close throws,
                    // the connection stays registered.
                    lifecycle.Close(connection);
                    connections.Remove(name);
                    return true;
                }
        }

        /// <summary>
        /// Each pass closes and removes one entry, so the loop ends once the dictionary is empty.
        /// </summary>
        public void CloseAll()
        {
            using (lck.Lock())
                while (connections.Count > 0)
                {
                    var pair = connections.First();
                    lifecycle.Close(pair.Value);
                    connections.Remove(pair.Key);
                }
        }
    }
}
