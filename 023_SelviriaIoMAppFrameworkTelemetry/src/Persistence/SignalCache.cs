using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Extensions;
using Selviria.IoM.AppFramework.Telemetry.Core.Persistence.Models;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using System.Collections.Generic;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Persistence;

/// <summary>
/// An implementation of <see cref="ISignalCache"/>.
/// </summary>
sealed class SignalCache : SafeDisposable, ISignalCache
{
  #region Constants
  /// <summary>
  ///   Specifies the default chunk size.
  /// </summary>
  internal const int DEFAULT_CHUNK_SIZE = 1000;

  #endregion
  #region Fields
  /// <summary>
  ///   Specifies the signal source.
  /// </summary>
  private readonly ISignalSource signalSource;
  /// <summary>
  ///   Specifies the signal repository.
  /// </summary>
  private readonly ISignalRepository repository;
  /// <summary>
  ///   Specifies the chunk size.
  /// </summary>
  private readonly int chunkSize;

  #endregion
  #region Constructors

  /// <summary>
  /// Attach to the <paramref name="signalSource"/> and cache telemetry values,
  /// that will be offloaded to a <paramref name="repository"/>.
  /// </summary>
  /// <param name="signalSource">Provides received telemetry signal updates.</param>
  /// <param name="repository">Provides signal persistence.</param>
  public SignalCache(ISignalSource signalSource, ISignalRepository repository)
    : this(signalSource, repository, DEFAULT_CHUNK_SIZE)
  {
  }

  /// <summary>
  /// Attach to the <paramref name="signalSource"/> and cache telemetry values,
  /// that will be offloaded to a <paramref name="repository"/>.
  /// </summary>
  /// <param name="signalSource">Provides received telemetry signal updates.</param>
  /// <param name="repository">Provides signal persistence.</param>
  /// <param name="chunkSize">Specifies the size of a chunk.</param>
  public SignalCache(ISignalSource signalSource, ISignalRepository repository, int chunkSize) : base()
  {
    this.signalSource = signalSource;
    this.repository = repository;
    this.chunkSize = chunkSize;

    // Every received signal is written immediately, on the thread that raises Received. Dispose
    // detaches this handler.
    signalSource.Received += OnSignalReceived;
  }

  #endregion
  #region Methods

  /// <inheritdoc />
  public Chunk NextChunk()
  {
    // Peek does not remove anything. Calling this again before the chunk is deleted returns the
    // same oldest signals.
    IEnumerable<SignalDto> items = repository.Peek(chunkSize);
    return new Chunk(repository, items);
  }

  /// <inheritdoc />
  public bool IsEmpty => repository.IsEmpty;

  /// <inheritdoc />
  public void Wipe() => repository.Wipe();

  private void OnSignalReceived(object? sender, SignalEventArgs e)
  {
    // Insert is called once per signal, so inserts are never batched here.
    repository.Insert(MapToDto(e.Descriptor, e.Value));
  }

  private static SignalDto MapToDto(IDescriptor descriptor, ITelemetryValue value)
  {
    // Id is left unset, so the database assigns it on insert.
    return new SignalDto
    {
      Identifier = descriptor.Name,
      ReceivedAt = value.ReceivedAt,
      Value      = value.GetValueAs<long>()
    };
  }

  protected override void Dispose(bool disposing)
  {
    // Only the subscription is released. The repository is not disposed here.
    signalSource.Received -= OnSignalReceived;
  }

  #endregion
}
