/*
 * Persists each tram-line average into the diary and passes the same event args on unchanged. A
 * failed write goes to the second delegate of Try.To, which logs the exception message as a
 * warning. The input is returned either way, so downstream stages still receive the average.
 */
using Selviria.IoM.AppFramework.Core.Logging;
using SpreaderToolbox.ArgusXTOnline.Common;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;
using SpreaderToolbox.DependencyServices.StateServiceInterface;

namespace SpreaderToolbox.ArgusXTOnline.TramLineDetection.Services
{
    public class TramLinePersistenceService : ITransform<TramLineAverageEventArgs, TramLineAverageEventArgs>
    {
        private readonly IDiaryAccessor _diaryAccessor;
        private readonly TaggedLogger _logger;

        public TramLinePersistenceService(IDiaryAccessor diaryAccessor, IIoMLogger logger)
        {
            _diaryAccessor = diaryAccessor;
            _logger = logger.WithTag("ArgusXT-online");
        }

        public TramLineAverageEventArgs Transform(TramLineAverageEventArgs input)
        {
            Try.To(() => _diaryAccessor.WriteXtDataToDiary(input.Value),
                ex => _logger.Warning("Failed to persist tram line average into the diary: " + ex.Message));

            return input;
        }
    }
}
