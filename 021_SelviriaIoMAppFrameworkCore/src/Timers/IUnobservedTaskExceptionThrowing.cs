/*
 * Declares an ExceptionOccurred event that carries unobserved task exception arguments.
 */
using System;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Core.Timers {
    public interface IUnobservedTaskExceptionThrowing {
        event EventHandler<UnobservedTaskExceptionEventArgs> ExceptionOccurred;
    }
}
