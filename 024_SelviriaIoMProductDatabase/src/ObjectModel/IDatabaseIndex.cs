/*
 * Database infos that can be looked up by their byte id.
 */
using System.Collections.Generic;

namespace Selviria.IoM.ProductDatabase.ObjectModel {
	public interface IDatabaseIndex : IReadOnlyCollection<IDatabaseInfo> {
		IDatabaseInfo InfoFor(byte id);
	}
}
