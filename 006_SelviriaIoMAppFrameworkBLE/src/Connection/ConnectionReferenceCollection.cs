/*
 * Observable list of connection references with lookup by peripheral Id; adds, removes and clears
 * raise the usual collection notifications.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace Selviria.IoM.AppFramework.BLE.Connection;

internal sealed class ConnectionReferenceCollection : ObservableCollection<IConnectionReference>, IConnectionReferenceCollection
{
    public IConnectionReference? GetForId(Guid id)
    {
        return TryGetForId(id, out var result) ? result : null;
    }

    /// <summary>
    /// Linear scan that returns the first reference whose Id matches; with no match, result is null
    /// and false is returned.
    /// </summary>
    public bool TryGetForId(Guid id, [MaybeNullWhen(true)] out IConnectionReference? result)
    {
        foreach(var connectionReference in this)
        {
            if(connectionReference.Id == id)
            {
                result = connectionReference;
                return true;
            }
        }

        result = null;

        return false;
    }
}
