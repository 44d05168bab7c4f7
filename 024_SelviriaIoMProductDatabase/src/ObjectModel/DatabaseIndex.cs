/*
 * Wraps a list of database infos as a read-only collection and looks up entries by id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selviria.IoM.ProductDatabase.ObjectModel {
	internal sealed class DatabaseIndex : ReadOnlyCollection<IDatabaseInfo>, IDatabaseIndex {
		public DatabaseIndex(IList<IDatabaseInfo> list) : base(list) {
		}

		/// <summary>
		/// Scans the entries in list order and returns the first with a matching id. If none
		/// matches, it throws, formatting the id as two hex digits, so 10 shows as "0a".
		/// </summary>
		public IDatabaseInfo InfoFor(byte id) {
			foreach (IDatabaseInfo databaseInfo in this) {
				if (databaseInfo.Id == id) {
					return databaseInfo;
				}
			}

			throw new KeyNotFoundException($"There's no information for the database with id {id:x2}");
		}
	}
}
