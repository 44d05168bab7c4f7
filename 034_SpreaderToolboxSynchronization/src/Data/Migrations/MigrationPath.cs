/*
 * Holds a source and a target version number for a migration, with value equality over both
 * numbers.
 */
using System;

namespace SpreaderToolbox.Synchronization.Data.Migrations;

public readonly struct MigrationPath : IEquatable<MigrationPath>
{
    public MigrationPath(int from, int to)
    {
        From = from;
        To   = to;
    }

    /// <summary>
    /// True when there is nothing to climb: 3 to 3 and 5 to 2 both give true, while 2 to 5 gives
    /// false.
    /// </summary>
    public bool IsEmpty => From >= To;

    public int From { get; }
    public int To   { get; }

    public override string ToString() => $"Migration from {From} to {To}";

    #region Default equality comparison

    public bool Equals(MigrationPath other)
    {
        return From == other.From && To == other.To;
    }

    public override bool Equals(object obj)
    {
        return obj is MigrationPath set && Equals(set);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(From, To);
    }

    public static bool operator ==(MigrationPath left, MigrationPath right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(MigrationPath left, MigrationPath right)
    {
        return !left.Equals(right);
    }

    #endregion Default equality comparison
}
