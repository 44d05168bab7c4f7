using System;

namespace Selviria.IoM.AppFramework.Core.Timers
{
    /// <summary>
    /// Runs its callback once when the delay has elapsed after Start. Stop disarms it; a Start
    /// while armed begins the delay anew.
    /// </summary>
    public interface IDelay : IRuntimeControlled, IDisposable
    {
    }
}
