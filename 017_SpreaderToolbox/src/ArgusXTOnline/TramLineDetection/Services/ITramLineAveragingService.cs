using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;

namespace SpreaderToolbox.ArgusXTOnline.TramLineDetection.Services
{
    /// <summary>
    /// Averages a detected tram line into one monitoring value.
    /// </summary>
    public interface ITramLineAveragingService : ITransform<TramLineDetectedEventArgs, TramLineAverageEventArgs>
    {
    }
}
