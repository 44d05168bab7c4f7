using System;

namespace Selviria.IoM.AppFramework.Core.ErrorHandling
{
    /// <summary>
    /// Collects errors that occur away from any caller, e.g. in a receive loop, and hands them to
    /// whoever listens.
    /// </summary>
    public interface IErrorProviderService
    {
        event EventHandler<ErrorEventArgs> ErrorOccurred;

        void ProvideException(Exception exception);
    }

    public sealed class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(Exception exception) => Exception = exception;

        public Exception Exception { get; }
    }

    public sealed class ErrorProviderService : IErrorProviderService
    {
        public event EventHandler<ErrorEventArgs> ErrorOccurred;

        public void ProvideException(Exception exception) => ErrorOccurred?.Invoke(this, new ErrorEventArgs(exception));
    }
}
