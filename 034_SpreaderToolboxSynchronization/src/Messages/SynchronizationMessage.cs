using System.Threading;
using Selviria.IoM.Messaging;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Messages
{
	/// <summary>
	/// Messages that contain a context
	/// </summary>
	public abstract class SynchronizationMessage : Message
	{
		/// <summary>
		/// Context of this message
		/// </summary>
		public IMutableContext Context { get; }

		/// <summary>
		/// Token to cancel this message
		/// </summary>
		public CancellationToken CancellationToken { get; }

		/// <summary>
		/// Create a new message
		/// </summary>
		/// <param name="sender">Who created this message</param>
		/// <param name="context">Underlying context</param>
		/// <param name="cancellationToken">Token to cancel the sync process</param>
		protected SynchronizationMessage(object sender, IMutableContext context,
			CancellationToken cancellationToken = default)
			: base(sender)
		{
			// Handlers receive the same mutable context, so they can report progress or open sub
			// contexts on it.
			Context = context;
			// This token is kept apart from the context's token, and it is default when none is
			// given.
			CancellationToken = cancellationToken;
		}
	}
}
