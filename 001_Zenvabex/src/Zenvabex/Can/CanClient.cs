/*
 * Queues outgoing CAN messages onto one dedicated send thread and passes received messages to
 * subscribers both directly and through an external event buffer. SendMsgAsync wraps each send in
 * an action whose task the worker completes. The worker runs these actions in order and, when the
 * driver has no hardware delay, sleeps a software inter-frame delay after each one. Init builds
 * the cancellation source, queue and thread before initializing the driver. FreeResources stops
 * the worker, drains the queue and discards all three, and DeinitAsync runs it before
 * deinitializing the driver.
 */
namespace Zenvabex.Can
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;
    using API;
    using API.Can;
    using API.Logging;
    using Nito.AsyncEx;
    using Util;

    public sealed class CanClient : ICanClientInternal
    {
        /// <summary>
        /// Microseconds per millisecond; SetInterFrameDelay divides by it to turn a microsecond
        /// request into whole milliseconds for the software delay.
        /// </summary>
        private const uint MILLI_MICRO_SEC_FACTOR = 1000;

        private const string TAG = nameof(Can.CanClient);

        /// <summary>
        /// Longest time FreeResources waits for the send worker to signal its exit before the wait
        /// throws.
        /// </summary>
        private static readonly TimeSpan THREAD_SHUTDOWN_TIMEOUT = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Cancelling it makes a blocked Take in SendWorker throw and ends the worker loop; it is
        /// null between FreeResources and the next Init.
        /// </summary>
        private CancellationTokenSource cancellationTokenSourceSendThread;

        private ICanDriverProxy canDriver;

        private IErrorProvider errorProvider;

        private IExternalEventBufferService externalMessageBufferService;

        /// <summary>
        /// Serializes Init and DeinitAsync so resources are not created and torn down at the same
        /// time.
        /// </summary>
        private AsyncLock initLock;

        private ILogger logger;

        /// <summary>
        /// Actions run by SendWorker one at a time in FIFO order; null before Init and after
        /// FreeResources, which SendMsgAsync treats as not ready.
        /// </summary>
        private BlockingCollection<Action> sendQueue;

        private Thread sendThread;

        /// <summary>
        /// Milliseconds SendWorker sleeps after each action; 0 means no sleep, and the hardware
        /// delay path keeps it at 0.
        /// </summary>
        private int softwareInterFrameDelay;

        /// <summary>
        /// Used only by SendWorker to measure the actual sleep.
        /// </summary>
        private Stopwatch stopwatch;

        /// <summary>
        /// Set by SendWorker as it exits and awaited by FreeResources; as an auto-reset event, a
        /// signal set before anyone waits stays until one wait consumes it.
        /// </summary>
        private AsyncAutoResetEvent threadShutdownEvent;

        public CanClient(
            ICanDriverProxy canDriver,
            ILogger logger,
            IExternalEventBufferService externalMessageBufferService,
            IErrorProvider errorProvider)
        {
            // The driver is required because every property and both event accessors below go
            // straight to it.
            if (canDriver == null)
            {
                throw new ArgumentNullException(nameof(canDriver));
            }

            this.errorProvider = errorProvider;

            this.threadShutdownEvent = new AsyncAutoResetEvent(false);
            this.externalMessageBufferService = externalMessageBufferService;

            // register with the buffer service
            this.externalMessageBufferService.RegisterProcessingAction(typeof(ICanClient), this.ProcessBufferedMessage);

            this.stopwatch = new Stopwatch();
            this.logger = logger;
            this.initLock = new AsyncLock();

            this.canDriver = canDriver;

            // Every frame the driver raises goes through CanDriverCanMsgReceived, which feeds both
            // receive events.
            this.canDriver.CanMsgReceived += this.CanDriverCanMsgReceived;
            this.softwareInterFrameDelay = 0;
            this.MinInterFrameDelayInMicroSec = 0;
        }

        /// <summary>
        /// Raised from ProcessBufferedMessage, when the buffer service hands the stored event back,
        /// rather than on the driver's thread.
        /// </summary>
        public event EventHandler<CanMsgRecvEventArgs> CanMsgReceived;

        /// <summary>
        /// Raised synchronously on the driver's thread right after the frame has been passed to the
        /// buffer service.
        /// </summary>
        public event EventHandler<CanMsgRecvEventArgs> CanMsgReceivedUnbuffered;

        /// <summary>
        /// Handlers are attached to the driver itself, so the sender they see is the one the driver
        /// passes, not this client.
        /// </summary>
        public event EventHandler<InitializedEventArgs> Deinitialized
        {
            add
            {
                this.canDriver.Deinitialized += value;
            }

            remove
            {
                this.canDriver.Deinitialized -= value;
            }
        }

        public event EventHandler<InitializedEventArgs> Initialized
        {
            add
            {
                this.canDriver.Initialized += value;
            }

            remove
            {
                this.canDriver.Initialized -= value;
            }
        }

        public bool IsCanFdSupported => this.canDriver.IsCanFdSupported;

        /// <summary>
        /// Can be false while the driver is initialized, for example after Dispose freed the send
        /// resources without deinitializing the driver.
        /// </summary>
        public bool IsInitialized => this.canDriver.IsInitialized && this.sendThread != null
                                                                  && this.sendQueue != null
                                                                  && this.cancellationTokenSourceSendThread != null;

        public bool IsInterFrameDelaySupported => this.canDriver.IsInterFrameDelaySupported;

        public uint MinInterFrameDelayInMicroSec { get; set; }

        /// <summary>
        /// Unknown while the driver is not initialized, microseconds when the driver delays in
        /// hardware, and otherwise milliseconds, matching the software delay in SendWorker.
        /// </summary>
        public InterFrameDelayTimeResolution SupportedInterFrameDelayResolution
        {
            get
            {
                var res = InterFrameDelayTimeResolution.RESOLUTION_UNKNOWN_DRIVER_NOT_INITIALIZED;
                if (this.canDriver.IsInitialized)
                {
                    res = InterFrameDelayTimeResolution.MILLISECONDS;
                    if (this.canDriver.IsInterFrameDelaySupported)
                    {
                        res = InterFrameDelayTimeResolution.MICROSECONDS;
                    }
                }

                return res;
            }
        }

        /// <inheritdoc />
        public async Task DeinitAsync()
        {
            using (this.initLock.Lock())
            {
                // Freeing first lets queued sends run during the drain while the driver is still
                // initialized, so they complete with true instead of false.
                await this.FreeResources().ConfigureAwait(false);
                await this.canDriver.DeinitAsync().ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Runs the asynchronous cleanup to completion on the calling thread; the driver is not
            // deinitialized here.
            AsyncContext.Run(this.FreeResources);
            // Removes the registration made in the constructor so the buffer service no longer
            // calls ProcessBufferedMessage.
            this.externalMessageBufferService.UnregisterAction(typeof(ICanClient));
        }

        /// <inheritdoc />
        public void Init()
        {
            using (this.initLock.Lock())
            {
                // Each resource is created only when missing, so a repeated Init keeps the running
                // thread and queue while still calling the driver's Init.
                if (this.cancellationTokenSourceSendThread == null)
                {
                    this.cancellationTokenSourceSendThread = new CancellationTokenSource();
                }

                // Inside this region, the resources, used for initializing and deinitializing
                // the can hardware, will be created or rebuilt. Therefore we have these lock.
                // Also the can hardware will be initialized in this region. To complete the region,
                // we also have to start the send thread.
                if (this.sendQueue == null)
                {
                    this.sendQueue = new BlockingCollection<Action>(new ConcurrentQueue<Action>());
                }

                if (this.sendThread == null)
                {
                    // Background, so the worker does not keep the process alive.
                    this.sendThread = new Thread(this.SendWorker) { IsBackground = true };
                    this.sendThread.Start();
                }

                // when everything is prepared for receiving and sending, we will init the hardware
                this.canDriver.Init();
            }
        }

        /// <inheritdoc />
        public Task<bool> SendMsgAsync(CanMessage msg)
        {
            // The worker completes this source inside TrySetResult, so continuations of the
            // returned task may run on the send thread.
            var campletionSource = new TaskCompletionSource<bool>();

            try
            {
                if (this.sendQueue != null)
                {
                    // The driver state is checked when the worker runs the action, not here, so a
                    // deinit between queueing and sending yields false.
                    this.sendQueue.Add(
                        () =>
                        {
                            try
                            {
                                if (this.canDriver.IsInitialized)
                                {
                                    // On success the task becomes true; a throw from the driver
                                    // faults the task instead, and the worker carries on with the
                                    // next action.
                                    this.canDriver.SendMsg(msg);
                                    campletionSource.TrySetResult(true);
                                }
                                else
                                {
                                    campletionSource.TrySetResult(false);
                                }
                            }
                            catch (Exception ex)
                            {
                                campletionSource.TrySetException(ex);
                            }
                        });
                }
                else
                {
                    // Before Init or after FreeResources there is no queue, so the task completes
                    // at once with false.
                    campletionSource.TrySetResult(false);
                }
            }
            catch (OperationCanceledException)
            {
                this.logger.Info(TAG, "Queued send operation canceled!.", LoggerType.Trc);
            }
            catch (InvalidOperationException)
            {
                // The queue was closed or disposed by a concurrent deinit.
                campletionSource.TrySetResult(false);
            }

            return campletionSource.Task;
        }

        /// <summary>
        /// Sets the inter frame delay in micro seconds
        /// </summary>
        /// <param name="delayInMicroSeconds"></param>
        public void SetInterFrameDelay(uint delayInMicroSeconds)
        {
            // Ignored while the driver is not initialized; the value is not stored for a later
            // Init.
            if (this.canDriver.IsInitialized)
            {
                // Requests below MinInterFrameDelayInMicroSec are raised to it; for example, 200
                // with a minimum of 500 becomes 500.
                if (delayInMicroSeconds < this.MinInterFrameDelayInMicroSec)
                {
                    delayInMicroSeconds = this.MinInterFrameDelayInMicroSec;
                }

                if (this.canDriver.IsInterFrameDelaySupported)
                {
                    // Cleared so SendWorker does not add a software sleep on top of the hardware
                    // delay.
                    this.softwareInterFrameDelay = 0;
                    this.logger.Debug(TAG, "Using the hardware supported inter frame delay.", LoggerType.Trc);
                    this.canDriver.SetInterFrameDelay(delayInMicroSeconds);
                }
                else
                {
                    // Truncation means a request is rounded up only below 1 ms: 2999 µs sleeps 2
                    // ms.
                    this.logger.Debug(
                        TAG,
                        "Using the software inter frame delay. The resolution is only 1 millisecond.",
                        LoggerType.Trc);

                    // 400 µs = 0 ms, 1400 µs = 1 ms, 2400 µs = 2 ms ...
                    // 400 µs = 0 ms,  600 µs = 0 ms, 1000 µs = 1 ms ...
                    this.softwareInterFrameDelay = (int)(delayInMicroSeconds / MILLI_MICRO_SEC_FACTOR);

                    // If the requested delay in microseconds is smaller than 1 millisecond and unequal to zero,
                    // the software inter frame delay will be set to 1 millisecond.
                    if (delayInMicroSeconds < MILLI_MICRO_SEC_FACTOR && delayInMicroSeconds > 0)
                    {
                        this.logger.Debug(
                            TAG,
                            "The requested value (" + delayInMicroSeconds
                            + " micro sec) is smaller than the resulotion and will be set to 1 millisecond.",
                            LoggerType.Trc);
                        // Only non-zero requests under 1000 µs land here; a request of 0 keeps the
                        // delay at 0 and turns the sleep off.
                        this.softwareInterFrameDelay = 1;
                    }
                }
            }
        }

        private void CanDriverCanMsgReceived(object sender, CanMsgRecvEventArgs e)
        {
            // The buffered copy is handed over before the unbuffered handlers run, so a throwing
            // unbuffered handler cannot stop the buffered delivery.
            this.externalMessageBufferService.ProvideBufferedEvent(
                new BufferedEvent
                    {
                        EventArgObject = e,
                        SenderType = typeof(ICanClient)
                    });
            this.CanMsgReceivedUnbuffered?.Invoke(this, e);
        }

        /// <summary>
        /// Frees the native resources
        /// </summary>
        private async Task FreeResources()
        {
            // Cancels the worker and then waits for its shutdown signal; if the timeout expires
            // first, WaitAsync throws OperationCanceledException to the caller. A send's awaiters
            // resume on the worker, so this may run there: the worker then stops as soon as the
            // current send returns, and waiting for it would only wait for itself.
            if (this.cancellationTokenSourceSendThread != null)
            {
                this.cancellationTokenSourceSendThread.Cancel();

                if (Thread.CurrentThread != this.sendThread)
                {
                    var cts = new CancellationTokenSource(THREAD_SHUTDOWN_TIMEOUT);
                    await this.threadShutdownEvent.WaitAsync(cts.Token).ConfigureAwait(false);
                    cts.Dispose();
                }

                // Discarding the source and the thread lets the next Init build a fresh worker;
                // IsInitialized reports false from here on.
                this.cancellationTokenSourceSendThread.Dispose();
                this.cancellationTokenSourceSendThread = null;
                this.sendThread = null;
            }

            if (this.sendQueue != null)
            {
                // Closing the queue first makes concurrent SendMsgAsync calls fail their Add and
                // return false rather than queue an action that nobody will run.
                this.sendQueue.CompleteAdding();
                // Queued actions run here on the caller's thread so their tasks still complete:
                // true if the driver is still initialized, false otherwise.
                while (this.sendQueue.TryTake(out var pending))
                {
                    pending.Invoke();
                }

                this.sendQueue.Dispose();
                this.sendQueue = null;
            }
        }

        /// <summary>
        /// Called by the buffer service for events registered under ICanClient; events whose
        /// argument is not CanMsgRecvEventArgs are dropped.
        /// </summary>
        private void ProcessBufferedMessage(BufferedEvent bufferedEvent)
        {
            var canMsg = bufferedEvent.EventArgObject as CanMsgRecvEventArgs;
            if (canMsg != null)
            {
                this.CanMsgReceived?.Invoke(this, canMsg);
            }
        }

        private void SendWorker()
        {
            try
            {
                // The source is re-read on each pass; a cleared or cancelled source ends the loop.
                while (this.cancellationTokenSourceSendThread != null
                       && !this.cancellationTokenSourceSendThread.IsCancellationRequested)
                {
                    // Take blocks until an action arrives or the token is cancelled, in which case
                    // it throws OperationCanceledException and the loop ends.
                    this.sendQueue.Take(this.cancellationTokenSourceSendThread.Token).Invoke();

                    // The sleep follows every action, including ones that completed with false or
                    // a fault.
                    if (this.softwareInterFrameDelay > 0)
                    {
                        this.stopwatch.Start();
                        Thread.Sleep(this.softwareInterFrameDelay);
                        this.stopwatch.Stop();
                        // Thread.Sleep may wake a little early; a shorter measured time is only
                        // logged, and the next send is not delayed further.
                        if (this.stopwatch.ElapsedMilliseconds < this.softwareInterFrameDelay)
                        {
                            this.logger.Warn(
                                TAG,
                                "The inter frame delay was to short! Expected delay: "
                                + this.softwareInterFrameDelay + ", measured delay: "
                                + this.stopwatch.ElapsedMilliseconds,
                                LoggerType.Trc);
                        }

                        // Reset so the next measurement starts from zero instead of adding to this
                        // one.
                        this.stopwatch.Reset();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                this.logger.Info(TAG, "Send thread canceled!", LoggerType.Trc);
            }
            catch (Exception ex)
            {
                // Any other failure ends the worker after it is reported; sends queued later wait
                // until FreeResources drains them.
                this.errorProvider.Provide(ex);
            }

            // Reached on every exit path, so FreeResources can stop waiting.
            this.threadShutdownEvent.Set();
        }
    }
}
