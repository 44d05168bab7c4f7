/*
 * Pairs a client status with its active product ids as an immutable value compared by both fields.
 */
using Selviria.IoM.ProductDatabase.Protocol;
using System;

namespace Selviria.IoM.ProductDatabase.Participants;

public sealed class ClientInfo : IClientInfo
{
    public ClientStatus Status { get; }

    public ActiveProductIds ActiveProductIds { get; }

    /// <summary>
    /// Without ids, an empty ActiveProductIds is used, so ForDatabase returns null for every
    /// database.
    /// </summary>
    public ClientInfo(ClientStatus status) : this(status, new ActiveProductIds()) { }

    public ClientInfo(
        ClientStatus status,
        ActiveProductIds activeProductIds)
    {
        this.Status = status;
        this.ActiveProductIds = activeProductIds;
    }

    private bool Equals(ClientInfo other) => this.Status == other.Status && this.ActiveProductIds.Equals(other.ActiveProductIds);

    public override bool Equals(object? obj) => ReferenceEquals(this, obj) || obj is ClientInfo other && Equals(other);

    /// <summary>
    /// Status is cast to byte before hashing; the ids hash by sequence, consistent with Equals.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine((byte)this.Status, this.ActiveProductIds);
}
