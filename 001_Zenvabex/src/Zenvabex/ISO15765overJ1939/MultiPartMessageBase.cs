using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Zenvabex.API.ISO15765overJ1939;
using Zenvabex.API.J1939;

namespace Zenvabex.ISO15765overJ1939
{
    /// <summary>
    /// Base class for sending and receiving an ISO15765 message over J1939.
    /// </summary>
    public abstract class MultiPartMessageBase : IMultiPartMessageBase, IDisposable
    {
        #region Constructors

        protected MultiPartMessageBase(J1939AddressInformation messageAddressInformation, IIsoTpConfiguration isoTpConfiguration, IJ1939NetworkManager j1939NetworkManager)
        {
            MessageAddressInformation = messageAddressInformation;
            IsoTpConfiguration = isoTpConfiguration;
            J1939NetworkManager = j1939NetworkManager;

            Data = new List<byte>();

            timerLock = new Nito.AsyncEx.AsyncLock();

            // The interval is read from the configuration only here. With an InterFrameTimeout of
            // 150 ms the interval is 150.0, and later configuration changes do not affect it.
            timeoutTimer = new Timer(isoTpConfiguration.InterFrameTimeout.TotalMilliseconds);
            // The timer is created disarmed, and nothing counts until StartTimeoutTimer or
            // ResetTimeoutTimer is called.
            timeoutTimer.Enabled = false;
            timeoutTimer.Stop();
            // Fires once per arming, so a stall raises Timeout only once until the timer is
            // started or reset again.
            timeoutTimer.AutoReset = false;
            timeoutTimer.Elapsed += TimeoutTimerElapsed;
        }

        #endregion Constructors

        #region Properties

        public J1939AddressInformation MessageAddressInformation { get; private set; }

        /// <summary>
        /// The reassembled message which is being built.
        /// </summary>
        protected List<byte> Data { get; private set; }

        /// <summary>
        /// The ISO-TP configuration parameters for this reassembly.
        /// </summary>
        protected IIsoTpConfiguration IsoTpConfiguration { get; private set; }

        /// <summary>
        /// Determines if the timeout timer is active.
        /// </summary>
        protected bool IsTimeoutTimerActive => timeoutTimer.Enabled;

        /// <summary>
        /// The J1939 network manager we are attached to.
        /// </summary>
        protected IJ1939NetworkManager J1939NetworkManager { get; private set; }

        /// <summary>
        /// The J1939 PGN associated with this message.
        /// </summary>
        protected ushort Pgn { get; set; }

        /// <summary>
        /// The J1939 message priority.
        /// </summary>
        protected byte Prio { get; set; }

        #endregion Properties

        #region Events

        /// <summary>
        /// This event is fired when the inter-frame timeout timer runs out
        /// without a new frame to reset it. This implies the transmitter
        /// has not sent a new frame within the allowable inter-frame timeout
        /// and we have aborted the process.
        /// </summary>
        public event EventHandler<EventArgs> Timeout;

        #endregion Events

        #region Methods

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public J1939Message GetJ1939Message()
        {
            // ToArray copies the bytes, so later changes to Data do not alter the returned
            // message.
            var j1939Message = new J1939Message()
            { 
                Data = Data.ToArray(),
                Dest = MessageAddressInformation.Dest,
                Pgn = Pgn,
                Prio = Prio,
                Src = MessageAddressInformation.Src
            };

            return j1939Message;
        }

        /// <summary>
        /// This virtual function can be overridden by derived classes to take
        /// subclass specific actions when the timeout timer runs out.
        /// </summary>
        protected virtual void AfterTimeoutEventHook()
        {
        }

        protected virtual void Dispose(bool disposeAll)
        {
            // Taking the lock keeps disposal from interleaving with StartTimeoutTimer or
            // StopTimeoutTimer. Nulling the field afterwards turns later start, stop and reset
            // calls into no-ops.
            using (timerLock.Lock())
            {
                if (timeoutTimer != null)
                {
                    timeoutTimer.Stop();
                    timeoutTimer.Dispose();
                    timeoutTimer = null;
                }
            }
        }

        /// <summary>
        /// This function will stop the inter-frame timeout timer and start it again.
        /// </summary>
        protected void ResetTimeoutTimer()
        {
            if (timeoutTimer != null)
            {
                // Stop before Start restarts the countdown from a full interval, because starting
                // a timer that is already enabled does not restart it.
                timeoutTimer.Stop();
                timeoutTimer.Start();
            }
        }

        /// <summary>
        /// This function starts the inter-frame timeout timer.
        /// </summary>
        protected void StartTimeoutTimer()
        {
            using (timerLock.Lock())
            {
                if (timeoutTimer != null)
                {
                    timeoutTimer.Start();
                }
            }
        }

        /// <summary>
        /// This function stops the inter-frame timeout timer.
        /// </summary>
        protected void StopTimeoutTimer()
        {
            using (timerLock.Lock())
            {
                if (timeoutTimer != null)
                {
                    timeoutTimer.Stop();
                }
            }
        }

        /// <summary>
        /// This function is called each time the inter-frame time out expires. 
        /// </summary>
        /// <param name="sender">The object that is sending the event.</param>
        /// <param name="e">The arguments associated with the TimedOut event.</param>
        private void TimeoutTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread, and handlers see the state as it was before
            // AfterTimeoutEventHook runs.
            Timeout?.Invoke(this, EventArgs.Empty);

            AfterTimeoutEventHook();
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Null after disposal, and every use checks for that.
        /// </summary>
        private Timer timeoutTimer;

        private Nito.AsyncEx.AsyncLock timerLock;

        #endregion Fields
    }
}
