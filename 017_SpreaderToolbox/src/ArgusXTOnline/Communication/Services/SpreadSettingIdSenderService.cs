/*
 * Periodically queues the current spread setting ID as a debug message. A timer created and
 * started in the constructor calls OnSendSpreadSettingId on each interval. The message only
 * reaches the bus when the cyclic sender next drains the debug queue, and disposing stops the
 * timer.
 */
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Timers;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.DependencyServices.StateServiceInterface;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Services
{
    public class SpreadSettingIdSenderService : SafeDisposable
    {
        private readonly IDiaryAccessor _diaryAccessor;
        private readonly IDebugMessageService _debugMessageService;
        private readonly IInterval _interval;

        public SpreadSettingIdSenderService(ITimerFactory timerFactory, IDiaryAccessor diaryAccessor, IDebugMessageService debugMessageService)
        {
            _diaryAccessor = diaryAccessor;
            _debugMessageService = debugMessageService;
            _interval = timerFactory.NewInterval(Spec.CYCLIC_SEND_SPREADSETTING_ID_INTERVAL, OnSendSpreadSettingId);
            _interval.Start();
        }

        private Task OnSendSpreadSettingId(CancellationToken arg)
        {
            // The ID is read from the diary accessor on every tick, so a changed setting is picked
            // up at the next interval.
            var spreadSettingId = new SpreadSettingIDMessage(_diaryAccessor.spreadSettingId);
            _debugMessageService.Enqueue(spreadSettingId);
            // Enqueuing does not wait for the send, so the tick returns an already-completed task.
            return Task.CompletedTask;
        }

        protected override void Dispose(bool disposing)
        {
            _interval.Dispose();
        }
    }
}
