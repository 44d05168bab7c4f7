using System;

namespace Zenvabex.API
{
    /// <summary>
    /// Provides a error event for occurring errors.
    /// </summary>
    public interface IErrorProvider
    {
        /// <summary>
        /// Register on this event to receive error messages.
        /// </summary>
        event EventHandler<ExceptionOccuresEventArgs> ErrorOccures;

        /// <summary>
        /// Provides the given exception to the registered receivers.
        /// </summary>
        void Provide(Exception ex);
    }
}
