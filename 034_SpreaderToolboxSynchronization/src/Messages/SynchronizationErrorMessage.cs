using Selviria.IoM.Messaging;
using System;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Messages
{
	/// <summary>
	/// Error of the synchronization process
	/// </summary>
	public sealed class SynchronizationErrorMessage : Message
	{
		/// <summary>
		/// Underlying exception
		/// </summary>
		public Exception Exception { get; }

		/// <summary>
		/// Identifier of the machine profile
		/// </summary>
		public Identifiable? Identifier { get; }

		/// <summary>
		/// Create a new message
		/// </summary>
		/// <param name="sender">Who raised this message</param>
		/// <param name="exception">The underlying exception</param>
		/// <param name="identifier">Underlying identifier</param>
		public SynchronizationErrorMessage(object sender, Exception exception, Identifiable? identifier = default)
			: base(sender)
		{
			// The exception is kept as given. Identifier is null when the error is not tied to one
			// specific item.
			Exception = exception;
			// With a null identifier, the error belongs to the synchronization as a whole.
			Identifier = identifier;
		}
	}
}
