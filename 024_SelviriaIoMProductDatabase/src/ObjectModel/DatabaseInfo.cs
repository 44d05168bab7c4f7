/*
 * Immutable record pairing a byte database identifier with its read-only product collection.
 */
namespace Selviria.IoM.ProductDatabase.ObjectModel;

using System.Collections.Generic;

internal sealed record DatabaseInfo(byte Id, IReadOnlyCollection<IProductInfo> Products) : IDatabaseInfo;
