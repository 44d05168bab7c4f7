using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

namespace Selviria.IoM.AppFramework.BLE.Connection;

/// <summary>
/// Observable, read-only view of the connection references, looked up by peripheral id.
/// </summary>
public interface IConnectionReferenceCollection : IReadOnlyList< IConnectionReference >, INotifyCollectionChanged
{
    public IConnectionReference? GetForId( Guid id );
    public bool TryGetForId( Guid id, [MaybeNullWhen( true )] out IConnectionReference? result );
}
