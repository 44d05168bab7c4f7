namespace Zenvabex.Can.PeakDriver
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using API.Can;
    using API.Logging;
    using Exceptions.Driver;
    using Filters;
    using Peak.Can.Basic;

    /// <summary>
    /// Implementation of a <see cref="ICanDriver"/> on PCAN-Basic: a reader thread polls the
    /// channel's receive queue and raises each frame.
    /// </summary>
    public sealed class CanDriverPcan : ICanDriver
    {
        private const string TAG = "CAN-CLIENT";

        private readonly IPcanWrapper pcan;

        private readonly IPcanDriverConfiguration configuration;

        private readonly IFilterConfigurationCollection filterConfigurationCollection;

        private readonly ILogger loggingService;

        private ushort channel;

        private Thread readThread;

        private volatile bool stopReadThread;

        public CanDriverPcan(IPcanWrapper pcan, IPcanDriverConfiguration configuration, IFilterConfigurationCollection filterConfigurationCollection, ILogger loggingService)
        {
            this.pcan = pcan;
            this.configuration = configuration;
            this.filterConfigurationCollection = filterConfigurationCollection;
            this.loggingService = loggingService;
        }

        public event EventHandler<CanMsgRecvEventArgs> CanMsgReceived;

        public event EventHandler<InitializedEventArgs> Deinitialized;

        public event EventHandler<InitializedEventArgs> Initialized;

        public bool IsCanFdSupported => false;

        public bool IsInitialized { get; private set; }

        public bool IsInterFrameDelaySupported => false;

        public Task DeinitAsync()
        {
            this.Deinit();
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            this.Deinit();
        }

        public void Init()
        {
            if (this.IsInitialized)
            {
                return;
            }

            // The channel must be hex digits, optionally after a lower-case "0x". Other text
            // throws FormatException, and values above 0xFFFF throw OverflowException.
            this.channel = ushort.Parse(this.configuration.Channel.Replace("0x", string.Empty), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            // Check throws ZenvabexBusException on any status but PCAN_ERROR_OK. Init then stops
            // before the reader starts, and IsInitialized stays false.
            this.Check(this.pcan.Initialize(this.channel, ToPcanBaudrate(this.configuration.BaudRate)));
            // Example: an 11-bit filter with value 0x120 and mask 0x7F0 passes 0x120 to 0x12F.
            // Since & binds before |, the upper bound sets only the unmasked bits within the
            // identifier width.
            foreach (var filter in this.filterConfigurationCollection)
            {
                // PCAN-Basic filters by identifier range: the range the value/mask pair spans.
                this.Check(this.pcan.FilterMessages(this.channel, filter.Value & filter.Mask, filter.Value | ~filter.Mask & (filter.IsExtendedCanId ? 0x1FFFFFFFu : 0x7FFu),
                    filter.IsExtendedCanId ? TPCANMode.PCAN_MODE_EXTENDED : TPCANMode.PCAN_MODE_STANDARD));
            }

            // Reset before starting, because an earlier Deinit left it true and the new reader
            // would end at once.
            this.stopReadThread = false;
            // A background thread does not keep the process alive if Deinit is never called.
            this.readThread = new Thread(this.ReadPcan) { Name = this.GetType().Name + nameof(this.ReadPcan), Priority = ThreadPriority.AboveNormal, IsBackground = true };
            this.readThread.Start();
            this.IsInitialized = true;
            this.Initialized?.Invoke(this, new InitializedEventArgs());
        }

        public void SendMsg(CanMessage msg)
        {
            var pcanMsg = new TPCANMsg
            {
                ID = msg.Identifier,
                MSGTYPE = msg.Is29BitIdentifier ? TPCANMessageType.PCAN_MESSAGE_EXTENDED : TPCANMessageType.PCAN_MESSAGE_STANDARD,
                LEN = (byte)msg.Data.Length,
                DATA = new byte[8]
            };
            Buffer.BlockCopy(msg.Data, 0, pcanMsg.DATA, 0, Math.Min(8, msg.Data.Length));
            this.Check(this.pcan.Write(this.channel, ref pcanMsg));
        }

        public void SetInterFrameDelay(uint delayInMicroSec)
        {
        }

        private static TPCANBaudrate ToPcanBaudrate(BAUD_RATE baudRate)
        {
            switch (baudRate)
            {
                case BAUD_RATE.BAUD_1M: return TPCANBaudrate.PCAN_BAUD_1M;
                case BAUD_RATE.BAUD_250K: return TPCANBaudrate.PCAN_BAUD_250K;
                case BAUD_RATE.BAUD_125K: return TPCANBaudrate.PCAN_BAUD_125K;
                default: return TPCANBaudrate.PCAN_BAUD_500K;
            }
        }

        private void Check(TPCANStatus status)
        {
            if (status != TPCANStatus.PCAN_ERROR_OK)
            {
                var text = new StringBuilder(256);
                this.pcan.GetErrorText(status, 0x09, text);
                throw new ZenvabexBusException("PCAN: " + text, "PCAN", text.ToString());
            }
        }

        private void Deinit()
        {
            // The reader checks this flag between reads and ends by itself; it is not joined,
            // since it may be inside a receive handler.
            this.stopReadThread = true;
            // Uninitialize only runs for a channel this instance opened. Deinitialized is raised
            // on every call, including from Dispose.
            if (this.IsInitialized)
            {
                this.pcan.Uninitialize(this.channel);
            }

            this.IsInitialized = false;
            this.Deinitialized?.Invoke(this, new InitializedEventArgs());
        }

        private void ReadPcan()
        {
            while (!this.stopReadThread)
            {
                TPCANStatus status = this.pcan.Read(this.channel, out TPCANMsg msg, out TPCANTimestamp timestamp);
                // An empty queue is the normal idle case. The 1 ms sleep keeps the loop from
                // spinning on the CPU.
                if (status == TPCANStatus.PCAN_ERROR_QRCVEMPTY)
                {
                    Thread.Sleep(1);
                    continue;
                }

                // Other read errors are logged and the loop goes on, so a failing read status
                // never ends the reader.
                if (status != TPCANStatus.PCAN_ERROR_OK)
                {
                    Thread.Sleep(1);
                    this.loggingService.Warn("PCAN read status " + status, LoggerType.Trc);
                    continue;
                }

                var data = new byte[msg.LEN];
                Buffer.BlockCopy(msg.DATA, 0, data, 0, msg.LEN);
                // The timestamp is millis, plus 4294967296 ms per millis_overflow, plus micros as
                // 100 ns ticks (micros × 10). Example: millis 1500, overflow 0, micros 250 gives
                // 1.50025 s.
                var canMessage = new CanMessage
                {
                    Identifier = msg.ID,
                    Data = data,
                    Is29BitIdentifier = msg.MSGTYPE == TPCANMessageType.PCAN_MESSAGE_EXTENDED,
                    IsDataPadded = false,
                    Timestamp = TimeSpan.FromMilliseconds(timestamp.millis + 4294967296.0 * timestamp.millis_overflow) + TimeSpan.FromTicks(timestamp.micros * 10L)
                };
                this.loggingService.Debug(TAG, canMessage.ToString(), LoggerType.Trc);
                // Handlers run on the reader thread, so a slow handler delays the next read.
                this.CanMsgReceived?.Invoke(this, new CanMsgRecvEventArgs(canMessage));
            }
        }
    }
}
