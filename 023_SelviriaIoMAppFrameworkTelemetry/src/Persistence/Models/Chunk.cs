using System.Collections;
using System.Collections.Generic;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Persistence.Models;

/// <summary>
/// Represents a collection of cached <see cref="SignalDto"/> objects.
/// Deletes all contained items once done with processing.
/// </summary>
public sealed class Chunk : IEnumerable<SignalDto>
{
  #region Fields

  /// <summary>
  /// Items stay stored until Delete is called, so unfinished work reappears in the next chunk.
  /// </summary>
  private readonly ISignalRepository repository;
  private readonly IEnumerable<SignalDto> signals;

  #endregion
  #region Constructors

  /// <summary>
  /// Represent the chunk with a sequence of <see cref="SignalDto"/>.
  /// </summary>
  /// <param name="repository">Serves signal persistence.</param>
  /// <param name="signals">Contains the actual signals.</param>
  public Chunk(ISignalRepository repository, IEnumerable<SignalDto> signals)
  {
    this.repository = repository;
    // The sequence is enumerated again by every loop and by Delete, so it should be a materialized
    // list like the one Peek returns.
    this.signals = signals;
  }

  #endregion
  #region Methods

  /// <summary>
  ///  Delete all <see cref="SignalDto"/> contained in this collection.
  /// </summary>
  public void Delete()
  {
    // Items are deleted by Id. Items already removed are skipped, and the count is discarded.
    repository.DeleteMany(signals);
  }

  /// <inheritdoc />
  public IEnumerator<SignalDto> GetEnumerator() => signals.GetEnumerator();

  /// <inheritdoc />
  IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

  #endregion
}
