/*
 * Watchdog over the sample stream: it reports TIMEOUT when no sample arrives within the interval,
 * which is two seconds unless one is given, and OK when a sample does arrive. The delay is started
 * in the constructor, so without any sample the state moves from UNKNOWN to TIMEOUT once the delay
 * elapses. Received fires only when the state actually changes.
 */
using System;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using Selviria.IoM.AppFramework.Core.Timers;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;
using SpreaderToolbox.ArgusXTOnline.Sampling.Services;
using SpreaderToolbox.ArgusXTOnline.Dataflow;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Services
{
    public class TimeoutService : SafeDisposable, ITimeoutService, ISink<SampleEventArgs>, IReceiver<TimeoutEventArgs>
    {
        private ISpreadingSampleSource _sampleSource;
        private readonly TimeSpan _timeoutInterval;
        private readonly IDelay _delay;
        public static readonly TimeSpan DEFAULT_INTERVAL = TimeSpan.FromSeconds(2);

        public TimeoutState State { get; private set; } = TimeoutState.UNKNOWN;

        public TimeoutService(ITimerFactory timerFactory, TimeSpan? interval = null)
        {
            _timeoutInterval = interval ?? DEFAULT_INTERVAL;
            _delay = timerFactory.NewDelay(_timeoutInterval, OnTimerElapsed);
            _delay.Start();
        }

        public event EventHandler<TimeoutEventArgs>? Received;

        protected override void Dispose(bool disposing) => _delay.Dispose();

        private void OnTimerElapsed()
        {
            SetAndRaiseState(TimeoutState.TIMEOUT);
        }

        public void Post(SampleEventArgs input)
        {
            // Stopping and restarting the delay begins a full new countdown, e.g. samples arriving
            // every second against a two-second interval keep the state OK.
            _delay.Stop();
            _delay.Start();
            SetAndRaiseState(TimeoutState.OK);
        }

        private void SetAndRaiseState(TimeoutState state)
        {
            if (State == state) return;
            State = state;
            Received?.Invoke(this, new TimeoutEventArgs(state));
        }
    }
}
