/*
 * Immutable property record pairing a numeric key with raw value bytes.
 */
namespace Selviria.IoM.ProductDatabase.ObjectModel;

using System;
using System.Globalization;
using System.Text;

internal sealed record ProductProperty(ushort Key, ReadOnlyMemory<byte> Value) : IProductProperty
{
    /// <summary>
    /// Overrides record member printing, e.g. key 0x1A and value {1,2} print "1a: 01-02" plus a
    /// newline.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append(Key.ToString("x2", CultureInfo.InvariantCulture))
            .Append(": ")
            .AppendLine(BitConverter.ToString(Value.ToArray()));
        return true;
    }
}
