using System;
using System.Collections.Generic;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Exceptions
{
	/// <summary>
	/// That exception is raised if someone tries to complete a context with subcontexts that
	/// have not been completed yet
	/// </summary>
	public class ContextCompletionException : Exception
	{
		/// <summary>
		/// The context to complete
		/// </summary>
		public IMutableContext Context { get; private set; }

		/// <summary>
		/// Exception constructor
		/// </summary>
		/// <param name="context">That context that tries to complete</param>
		/// <param name="uncompletedContexts">This is a list of all sub contexts that have not been completed yet</param>
		public ContextCompletionException(IMutableContext context, IReadOnlyList<string> uncompletedContexts)
			: base($"Can't complete a context as long as not all sub contexts ({string.Join(";", uncompletedContexts)}) have been completed yet")
		{
			// Only the context is kept. The names of the sub contexts that were not completed
			// appear only in the message, joined with ';'.
			Context = context;
		}
	}
}
