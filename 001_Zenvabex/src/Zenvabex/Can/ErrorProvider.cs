/*
 * Wraps each provided exception in ExceptionOccuresEventArgs and raises ErrorOccures synchronously
 * on the caller's thread; with no subscribers the exception is dropped.
 */
namespace Zenvabex.Can
{
    using System;
    using API;

    public class ErrorProvider : IErrorProvider
    {
        public event EventHandler<ExceptionOccuresEventArgs> ErrorOccures;

        public void Provide(Exception ex)
        {
            this.ErrorOccures?.Invoke(this, new ExceptionOccuresEventArgs(ex));
        }
    }
}
