using System;

namespace Selviria.IoM.AppFramework.Core.Timers
{
    /// <summary>
    /// Runs its callback repeatedly between Start and Stop; an exception of the callback is
    /// reported through <see cref="IUnobservedTaskExceptionThrowing.ExceptionOccurred"/> and the
    /// interval goes on.
    /// </summary>
    public interface IInterval : IRuntimeControlled, IUnobservedTaskExceptionThrowing, IDisposable
    {
    }
}
