using System;

namespace SpreaderToolbox.Synchronization.Models
{
    /// <summary>
    /// Reports one part's progress to its context; disposing it marks the part as done.
    /// </summary>
    public interface IProgressReporter<in T> : IDisposable
    {
        void Report(T value);
    }
}
