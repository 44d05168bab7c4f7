/*
 * Adds the writable side to IContext: total progress, partial progress reporters, named sub
 * contexts, and completion or failure.
 */
#nullable enable

namespace SpreaderToolbox.Synchronization.Models
{
    public interface IMutableContext : IContext
    {
        float CalculateTotalProgress();
        IProgressReporter<PercentProgress> CreatePartialProgressReporter();
        IMutableContext CreateSubContext(string name = "unnamed sub context");
        void Complete();
        void Failed(System.Exception exception);
    }
}
