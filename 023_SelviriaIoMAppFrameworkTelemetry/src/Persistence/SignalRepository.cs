/*
 * Stores signal records in a LiteDB file, signals.db, under the user's Documents folder and serves
 * them as a queue ordered by ReceivedAt. Peek reads the oldest batch, and Pop reads that batch and
 * then deletes it. Disposing closes the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Telemetry.Core.Persistence.Models;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Persistence
{
    /// <summary>
    /// Insert and Access Signals in the Database.
    /// </summary>
    internal class SignalRepository : SafeDisposable, ISignalRepository
    {
        private const string DB_NAME = "signals.db";
        
        private readonly ILiteCollection<SignalDto> signals;
        private readonly ILiteDatabase database;
        
        public SignalRepository()
        {
            OpenDatabase(out database, out signals);
        }
        
        public void Insert(SignalDto signal)
            => signals.Insert(signal);

        public void Insert(IEnumerable<SignalDto> signals)
            => this.signals.Insert(signals);

        public void Wipe()
            => signals.DeleteAll();
        
        public bool IsEmpty => signals.Count() == 0;

        public IEnumerable<SignalDto> Pop(int amount)
        {
            var items = Peek(amount);
            // Deletes the same batch that Peek just returned, so each popped record is handed out
            // once.
            signals.DeleteMany(s => items.Contains(s));

            return items;
        }

        public IEnumerable<SignalDto> Peek(int amount)
        {
            // Declares a non-unique index on ReceivedAt, which the ordered query below can use.
            signals.EnsureIndex(s => s.ReceivedAt, false);
            // Oldest first: with five stored signals and amount 3, the three earliest ReceivedAt
            // values are returned as a list.
            return signals.Query().OrderBy(s => s.ReceivedAt)
                .Limit(amount)
                .ToList();
        }

        public int DeleteMany(IEnumerable<SignalDto> signals)
        {
            return this.signals.DeleteMany(s => signals.Contains(s));
        }

        public bool Delete(SignalDto signal)
            => DeleteMany(new[] { signal }) > 0;
        
        protected override void Dispose(bool disposing)
        {
            CloseDatabase();
        }

        /// <summary>
        /// Opens the Database from the disk.
        /// </summary>
        /// <param name="db">Database containing the collection passed along.</param>
        /// <param name="collection">Collection found in the database passed along.</param> 
        private void OpenDatabase(out ILiteDatabase db, out ILiteCollection<SignalDto> collection)
        {
            var foldername = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            db = new LiteDatabase(foldername+"/"+DB_NAME);
            // The db parameter aliases the database field, so that field is already assigned when
            // GetCollection runs.
            collection = database.GetCollection<SignalDto>();
        }

        private void CloseDatabase()
            => database.Dispose();

        public ILiteDatabase Database => database;
        public ILiteCollection<SignalDto> Collection => signals;
    }
}
