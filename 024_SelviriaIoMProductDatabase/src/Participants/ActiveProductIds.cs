/*
 * Holds one product id per database number in a byte array, with byte.MaxValue marking an unset
 * slot, and compares instances by their whole id sequence.
 */
using System;
using System.Linq;
using Selviria.IoM.ProductDatabase.Configuration;

namespace Selviria.IoM.ProductDatabase.Participants;

public sealed class ActiveProductIds
{
    private const byte UNSET = byte.MaxValue;
    private readonly byte[] ids;

    public ActiveProductIds(params byte[] ids)
    {
        this.ids = ids;
    }

    public byte? ForDatabase(byte databaseNumber)
    {
        // A number past the array end counts as unset, so an empty instance yields null for every
        // database; with ids {3, 255}, database 0 gives 3 while 1 and 2 give null.
        if (databaseNumber >= this.ids.Length || this.ids[databaseNumber] == UNSET)
        {
            return null;
        }
        return this.ids[databaseNumber];
    }

    private bool Equals(ActiveProductIds other) => this.ids.SequenceEqual(other.ids);

    public override bool Equals(object? obj) => ReferenceEquals(this, obj) || obj is ActiveProductIds other && Equals(other);

    /// <summary>
    /// Hashes every byte in order, so equal sequences hash alike, as Equals requires.
    /// </summary>
    public override int GetHashCode()
    {
        HashCode hash = new HashCode();
        foreach (byte id in this.ids)
        {
            hash.Add(id);
        }
        return hash.ToHashCode();
    }
}
