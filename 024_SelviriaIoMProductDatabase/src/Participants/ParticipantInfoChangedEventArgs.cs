/*
 * Carries the new participant info, which may be null.
 */
using System;

namespace Selviria.IoM.ProductDatabase.Participants {
	public sealed class ParticipantInfoChangedEventArgs<T> : EventArgs where T : class {
		public T? Info { get; }

		public ParticipantInfoChangedEventArgs(T? info) {
			Info = info;
		}
	}
}
