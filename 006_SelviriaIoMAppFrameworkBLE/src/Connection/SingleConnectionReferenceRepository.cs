using Microsoft.Extensions.Logging;
using Plugin.BLE.Abstractions.Contracts;

namespace Selviria.IoM.AppFramework.BLE.Connection
{
    /// <summary>
    /// <see cref="ConnectionReferenceRepository"/> that ensures that only one device of the
    /// <see cref="Selviria.IoM.AppFramework.BLE"/> api is ever connected and active at a specific
    /// point in time.
    /// </summary>
    internal class SingleConnectionReferenceRepository : ConnectionReferenceRepository
    {
        /// <param name="loggerFactory">Any generated log outputs will be <see cref="LoggerFactoryExtensions.CreateLogger{T}(ILoggerFactory, object)"/> requested from this <see cref="ILoggerFactory"/>.</param>
        /// <param name="connectionStorage">Connections to previously connected devices are persisted by this component and can always be reconnected to by this <em>IoM</em> api.</param>
        /// <param name="adapter">Used to connect to and disconnect from all devices.</param>
        public SingleConnectionReferenceRepository(ILoggerFactory loggerFactory, IConnectionStorage connectionStorage, IAdapter adapter)
                : base(loggerFactory, connectionStorage, adapter)
        { }

        /// <summary>
        /// When a new reference is accepted, all existing references are removed first. This leaves
        /// at most one at a time, as long as the base call does its own adding after this returns
        /// true.
        /// </summary>
        protected override bool ShouldAddConnection(IConnectionReference connectionReference)
        {
            var res = base.ShouldAddConnection(connectionReference);

            if (res)
            {
                // This only clears the collection. Disconnecting the removed references is not
                // done here.
                ConnectionReferences.Clear();
            }

            return res;
        }
    }
}
