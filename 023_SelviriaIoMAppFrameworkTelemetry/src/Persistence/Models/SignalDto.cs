using LiteDB;
using System;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Persistence.Models;

/// <summary>
/// Represents a received telemetry signal.
/// </summary>
public struct SignalDto : IEquatable<SignalDto>
{
  #region Properties

  /// <summary>
  /// Retrieves a value, that serves as identifier for this <see cref="SignalDto"/>.
  /// </summary>
  public ObjectId Id { get; set; }

  /// <summary>
  /// Retrieves the identifier of this signal that is typically its descriptive name.
  /// </summary>
  public string Identifier { get; set; }

  /// <summary>
  /// Retrieves the time at which the signal was received.
  /// </summary>
  public DateTimeOffset ReceivedAt { get; set; }

  /// <summary>
  /// Retrieves the signals value.
  /// </summary>
  public long Value { get; set; }

  #endregion
  #region Methods

  /// <inheritdoc />
  public bool Equals(SignalDto other)
  {
    // Id takes part in equality. Two signals with the same content but different Ids are unequal.
    return Id         == other.Id
           && Identifier == other.Identifier
           && ReceivedAt == other.ReceivedAt
           && Value      == other.Value;
  }

  /// <inheritdoc />
  public override bool Equals(object? obj)
  {
    return obj is SignalDto dto && Equals(dto);
  }

  /// <inheritdoc />
  public override int GetHashCode()
  {
    // The hash uses the same four fields as Equals.
    return HashCode.Combine(Id, Identifier, ReceivedAt, Value);
  }

  /// <inheritdoc />
  public static bool operator ==(SignalDto left, SignalDto right) => left.Equals(right);

  /// <inheritdoc />
  public static bool operator !=(SignalDto left, SignalDto right) => !left.Equals(right);

  #endregion
}
