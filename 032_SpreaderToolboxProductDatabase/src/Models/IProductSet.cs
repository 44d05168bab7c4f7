/*
 * Groups one primary product with additional products and looks up a property by numeric key; a
 * false result means result may be null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Selviria.IoM.ProductDatabase.ObjectModel;
using JetBrains.Annotations;

namespace SpreaderToolbox.ProductDatabase.Models
{
    [PublicAPI]
    public interface IProductSet
    {
        IProduct Primary { get; }
        IReadOnlyCollection<IProduct> Additional { get; }

        bool TryGetProperty(ushort key, [MaybeNullWhen(false)] out IProductProperty result);
    }
}
