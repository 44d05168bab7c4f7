/*
 * Forwards the global state service's mobile-test event to IMobileTestResultReceiver subscribers,
 * enriched on the way. When test values become available, the handler reads the spread quality
 * references from the diary, takes the last one, captures the latest telemetry values, queues a
 * debug message with the reference's creation time and raises Received with all three pieces.
 * Subscription happens in the constructor and is undone in Dispose.
 */
using System.Linq;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.ArgusXTOnline.Communication.Services;
using SpreaderToolbox.ArgusXTOnline.Extensions;
using SpreaderToolbox.ArgusXTOnline.MobileTest.Models;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.Intern.ArgusXt;

namespace SpreaderToolbox.ArgusXTOnline.MobileTest.Services
{
    public class MobileTestResultEventProxy : SafeDisposable, IMobileTestResultReceiver
    {
        readonly IGlobalStateService _globalStateService;
        readonly IDiaryAccessor _diaryAccessor;
        readonly ILatestValueLookup _latestValueLookup;
        readonly IDebugMessageService _debugMessageService;

        public MobileTestResultEventProxy(IGlobalStateService globalStateService,
                                          IDiaryAccessor diaryAccessor,
                                          ILatestValueLookup latestValueLookup,
                                          IDebugMessageService debugMessageService)
        {
            _globalStateService = globalStateService;
            _diaryAccessor = diaryAccessor;
            _latestValueLookup = latestValueLookup;
            _debugMessageService = debugMessageService;
            _globalStateService.MobileTestValuesAvailable += OnMobileTestValuesAvailable;
        }

        public event System.EventHandler<MobileTestResultArgs> Received;

        void OnMobileTestValuesAvailable(object sender, SpreaderToolbox.Models.EventArguments.MobileTestEventArgs e)
        {
            var qualityRefs = _diaryAccessor.ReadSpreadQualityReferencesSafe();
            // Only the last reference in the list is used; an empty list yields null through
            // LastOrDefault.
            var reference = qualityRefs.LastOrDefault();

            // Without a quality reference nothing is forwarded, so subscribers receive no event
            // for that test.
            if (reference == null)
                return;
            
            // Captured only after the reference check, so no value snapshot is made when there is
            // nothing to forward.
            var values = _latestValueLookup.ImmutableCopy();
            EnqueueDebugMessage(reference);
            var args = new MobileTestResultArgs(e, reference, values);
            Received?.Invoke(this, args);
        }

        protected override void Dispose(bool disposing)
        {
            _globalStateService.MobileTestValuesAvailable -= OnMobileTestValuesAvailable;
        }

        void EnqueueDebugMessage(SpreadQualityReference reference)
        {
            // Records the reference's createdAt value; it is queued before Received fires.
            var message = new EasyCheckTimestampMessage(reference.createdAt);
            _debugMessageService.Enqueue(message);
        }
    }
}
