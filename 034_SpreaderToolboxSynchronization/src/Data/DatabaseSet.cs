/*
 * Represents a group of files, named relative to one base directory and tagged with an
 * Identifiable, that are deleted or moved together. Both operations pass every file through an
 * ExceptionCollector and call ThrowIfAny once, after the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Data;

public readonly struct DatabaseSet : IEquatable<DatabaseSet>
{
    private readonly string basePath;

    public DatabaseSet(Identifiable identifier, string basePath, IReadOnlyList<string> files)
    {
        this.basePath = basePath;
        Identifier    = identifier;
        Files         = files;
    }

    public Identifiable            Identifier { get; }
    public IReadOnlyList<string>   Files      { get; }

    public void Delete()
    {
        // A null file list counts as an empty set, so nothing is deleted and nothing is thrown.
        if (Files == null)
            return;

        ExceptionCollector collector = new();

        // Each relative name is joined to the base path, for example "/data" and "a.db" give
        // "/data/a.db".
        foreach (string file in Files)
            collector.Run(File.Delete, Path.Combine(basePath, file));

        collector.ThrowIfAny();
    }

    public void Move(string newBasePath)
    {
        // This is ordinal string equality, so "/data" and "/data/" count as different and the move
        // still runs.
        if (Files == null || basePath == newBasePath)
            return;

        // A lambda inside a struct cannot capture this, so the base path is copied to a local for
        // the lambda below.
        string oldBasePath = basePath;

        ExceptionCollector collector = new();

        foreach (string file in Files)
            collector.Run(f => File.Move(Path.Combine(oldBasePath, f), Path.Combine(newBasePath, f)), file);

        collector.ThrowIfAny();
    }

    #region Default equality comparison

    public bool Equals(DatabaseSet other)
    {
        if (!Identifier.Equals(other.Identifier))
            return false;

        if (!Equals(basePath, other.basePath))
            return false;

        // Two null lists are equal and a null list never equals a non-null one; otherwise the
        // names must match in the same order.
        if (Files is null)
        {
            if (other.Files is null)
                return true;
            else
                return false;
        }
        else
        {
            if (other.Files is null)
                return false;
            else
                return Files.SequenceEqual(other.Files);
        }
    }

    public override bool Equals(object obj)
    {
        return obj is DatabaseSet set && Equals(set);
    }

    public override int GetHashCode()
    {
        // Files is left out, but values equal under Equals still share Identifier and basePath, so
        // they always hash alike.
        return HashCode.Combine(Identifier, basePath);
    }

    public static bool operator ==(DatabaseSet left, DatabaseSet right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(DatabaseSet left, DatabaseSet right)
    {
        return !(left == right);
    }

    #endregion Default equality comparison
}
