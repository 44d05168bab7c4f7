/*
 * Two small contracts: one hands out a LiteDB collection of a given type, the other the LiteDB
 * database itself.
 */
using LiteDB;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Persistence
{
    public interface ICollectionHolder<T>
    {
        public ILiteCollection<T> Collection { get; }
    }

    public interface IDatabaseHolder
    {
        public ILiteDatabase Database { get; }
    }
}
