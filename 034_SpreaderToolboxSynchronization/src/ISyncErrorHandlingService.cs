/*
 * Holds an optional, settable callback that receives synchronization error messages.
 */
using System;
using SpreaderToolbox.Synchronization.Messages;

namespace SpreaderToolbox.Synchronization
{
	public interface ISyncErrorHandlingService
	{
		Action<SynchronizationErrorMessage>? OnErrorOccuredAction { get; set; }
	}
}
