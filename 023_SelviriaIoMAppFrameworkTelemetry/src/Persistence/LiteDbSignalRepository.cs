/*
 * Stores SignalDto records in one LiteDB collection, opened at construction from the telemetry
 * section's cache path through its database factory when one is set. Single and batch inserts log
 * LiteException instead of throwing it. Peek returns the oldest records by ReceivedAt. Pop deletes
 * what Peek returned, and DeleteMany removes records by Id inside one transaction. The database
 * and collection handles are shared by every member and exposed to callers, and disposing the
 * repository disposes the database.
 */
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.AppFramework.Telemetry.Core.Configuration;
using Selviria.IoM.AppFramework.Telemetry.Core.Persistence.Models;
using LiteDB;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Persistence;

/// <summary>
/// An implementation of <see cref="ISignalRepository"/> for LiteDB database engine.
/// </summary>
sealed class LiteDbSignalRepository : SafeDisposable, ISignalRepository, IDatabaseHolder, ICollectionHolder<SignalDto>
{
  #region Fields

  private readonly ILiteCollection<SignalDto> signals;
  private readonly ILiteDatabase database;
  private readonly ILogger<LiteDbSignalRepository> logger;

  #endregion
  #region Constructors

  public LiteDbSignalRepository(IConfigurationCollection configuration, ILoggerFactory loggerFactory)
  {
    logger = loggerFactory.CreateLogger<LiteDbSignalRepository>(instance: this);

    ITelemetryConfigurationSection telemetryConfiguration = configuration.GetSection<ITelemetryConfigurationSection>();
    // Passing the readonly fields as out arguments is how they get assigned here, since that is
    // only allowed inside a constructor.
    OpenDatabase(telemetryConfiguration, out database, out signals);
  }

  #endregion
  #region Methods

  /// <inheritdoc />
  public void Insert(SignalDto signal)
  {
    try
    {
      signals.Insert(signal);
    }
    catch (LiteException exception)
    {
      // The caller gets no exception and no return value showing that the insert failed.
      logger.LogError(exception, "exception occured while inserting signal");
    }
  }

  /// <inheritdoc />
  public void Insert(IEnumerable<SignalDto> signals)
  {
    try
    {
      this.signals.Insert(signals);
    }
    catch (LiteException exception)
    {
      logger.LogError(exception, "exception occured while inserting signals");
    }
  }

  /// <inheritdoc />
  public void Wipe()
  {
    signals.DeleteAll();
  }

  /// <inheritdoc />
  public bool IsEmpty => signals.Count() == 0;

  /// <inheritdoc />
  public IEnumerable<SignalDto> Pop(int amount)
  {
    IEnumerable<SignalDto> items = Peek(amount);

    // Deleting from Peek's list means the records returned to the caller are the ones targeted for
    // deletion.
    signals.DeleteMany(s => items.Contains(s));

    return items;
  }

  /// <inheritdoc />
  public IEnumerable<SignalDto> Peek(int amount)
  {
    // Creates a non-unique index on ReceivedAt if needed, so that equal timestamps are allowed and
    // the ordering below can use it.
    signals.EnsureIndex(s => s.ReceivedAt, unique: false);

    // ToList builds a snapshot, so the result doesn't change when records are deleted later.
    return signals
      .Query()
      .OrderBy(s => s.ReceivedAt, Query.Ascending)
      .Limit(amount)
      .ToList();
  }

  /// <inheritdoc />
  public int DeleteMany(IEnumerable<SignalDto> signals)
  {
    // Only Ids decide which records go; the other fields of the given items are ignored.
    IEnumerable<ObjectId> selection = signals.Select(item => item.Id);

    int affected = 0;

    // All deletes share one transaction. Ids that are missing or repeated return false and are not
    // counted.
    database.BeginTrans();

    // -> Note: slightly better performance, then calling db.Delete(... predicate)!
    foreach (ObjectId id in selection)
    {
      if (this.signals.Delete(id))
      {
        affected++;
      }
    }

    database.Commit();

    return affected;
  }

  /// <inheritdoc />
  public bool Delete(SignalDto signal)
  {
    // Returns true only if a record with this signal's Id existed and was removed.
    return DeleteMany(new[] { signal }) > 0;
  }

  protected override void Dispose(bool disposing)
  {
    CloseDatabase();
  }

  void OpenDatabase(ITelemetryConfigurationSection configuration, out ILiteDatabase db, out ILiteCollection<SignalDto> collection)
  {
    string signalCachePath = configuration.SignalCachePath;
    db = configuration.DatabaseFactory != null ? configuration.DatabaseFactory.Invoke(signalCachePath) : new LiteDatabase(signalCachePath);
    // db aliases the database field, so the field is already set when it is read here.
    collection = database.GetCollection<SignalDto>();
  }

  void CloseDatabase()
  {
    database.Dispose();
  }

#endregion
  #region Properties

  /// <summary>
  /// These are the repository's own handles, so changes made through them affect its data.
  /// </summary>
  public ILiteDatabase Database => database;

  public ILiteCollection<SignalDto> Collection => signals;

#endregion
}
