/*
 * Drives a Linux SocketCAN interface through a socket from the injected factory. Init applies the
 * filter collection to the socket, attaches a handler to the collection's change event, binds to
 * the configured channel and starts a read thread. Deinit detaches the handler, sets the stop flag
 * and closes the socket. The read thread turns each received frame into a CanMessage and raises
 * CanMsgReceived, skipping frames whose identifier equals that of the last frame SendMsg wrote.
 * SendMsg and the read thread share the socket and the last sent frame.
 */
namespace Zenvabex.Can.SocketCan
{
    using System;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using API.Can;
    using API.Logging;
    using Filters;

    /// <summary>
    /// Implementation of a <see cref="ICanDriver"/> for can linux drivers like <c>PCANbasic 8 driver</c>.
    /// </summary>
    public sealed class CanDriverLx : ICanDriver
    {
        /// <summary>
        /// Tag for the debug log of each raised message.
        /// </summary>
        private const string TAG = "CAN-CLIENT";

        private readonly ILxCanDriverConfiguration lxCanDriverConfiguration;

        private readonly NorraLix.SocketCan.CanComLx.ISocketCanFactory factory;

        private readonly IFilterConfigurationCollection filterConfigurationCollection;

        private readonly ILogger loggingService;

        private Thread readThread;

        private NorraLix.SocketCan.CanComLx.CanSocketHolder holder;
        private Socket socket;

        /// <summary>
        /// Checked before each receive; a thread blocked in Receive sees it only after Receive
        /// returns or throws.
        /// </summary>
        private bool stopReadThread;
        /// <summary>
        /// Written by SendMsg and read by the read thread, which skips received frames carrying the
        /// same identifier.
        /// </summary>
        private NorraLix.SocketCan.CanComLx.CanFrame lastSend = new NorraLix.SocketCan.CanComLx.CanFrame();
        
        public CanDriverLx(
            ILxCanDriverConfiguration lxCanDriverConfiguration,
            NorraLix.SocketCan.CanComLx.ISocketCanFactory factory,
            IFilterConfigurationCollection filterConfigurationCollection,
            ILogger loggingService)
        {
            this.IsInitialized = false;
            this.loggingService = loggingService;
            this.factory = factory;
            this.filterConfigurationCollection = filterConfigurationCollection;
            this.lxCanDriverConfiguration = lxCanDriverConfiguration;
        }

        public event EventHandler<CanMsgRecvEventArgs> CanMsgReceived;

        public event EventHandler<InitializedEventArgs> Deinitialized;

        public event EventHandler<InitializedEventArgs> Initialized;

        /// <inheritdoc />
        public bool IsCanFdSupported => true;

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// False, so CanClient delays sends in software and never calls SetInterFrameDelay here.
        /// </summary>
        public bool IsInterFrameDelaySupported => false;

        public Task DeinitAsync()
        {
            // Deinit runs synchronously, so the returned task is already complete.
            this.Deinit();

            return Task.CompletedTask;
        }

        public void Dispose()
        {
            // Same as Deinit, so disposing also raises Deinitialized.
            this.Deinit();
        }

        public void Init()
        {
            // Only initialize the can hardware once
            if (this.IsInitialized)
            {
                return;
            }

            this.holder = this.factory.CreateSocket();
            holder.Apply(filterConfigurationCollection);
            // Attached here and detached in Deinit, so the collection's changes reach
            // RefuseCollectionChanges only while the driver is initialized.
            filterConfigurationCollection.CollectionChanged += FilterConfigurationCollection.RefuseCollectionChanges;
            this.socket = this.holder.Bind(this.lxCanDriverConfiguration.LxDriverChannel);
            // Cleared before the thread starts, so a stop request from an earlier Deinit does not
            // end the new thread at once.
            this.stopReadThread = false;
            // Background, so a thread blocked in Receive does not keep the process alive.
            this.readThread = new Thread(this.ReadSocketCan) { Name = this.GetType().Name + nameof(this.ReadSocketCan), 
                Priority = ThreadPriority.AboveNormal, IsBackground = true };
            this.readThread.Start();
            // Set only after the thread is running and before Initialized is raised, so handlers
            // see the driver as initialized.
            this.IsInitialized = true;
            this.Initialized?.Invoke(this, new InitializedEventArgs());
        }

        public void SendMsg(CanMessage msg)
        {
            try
            {
                // The frame format follows the message's own identifier setting.
                NorraLix.SocketCan.CanComLx.CanFrame frame = new NorraLix.SocketCan.CanComLx.CanFrame
                {
                    IsExtendedFrame = msg.Is29BitIdentifier,
                    Id = (int)msg.Identifier,
                    DataLength = msg.Data.Length
                };

                // Copies all payload bytes into the frame; DataLength already carries their count.
                Buffer.BlockCopy(msg.Data, 0, frame.Data, 0, msg.Data.Length);
                // Recorded before the write, so the read thread skips this identifier even if the
                // write then fails.
                this.lastSend = frame;
                this.socket.Send(frame.FrameBytes, SocketFlags.None);
            }
            catch (SocketException ex) when ((int)ex.SocketErrorCode == 10055)
            {
                // Only the error code tested in the filter is logged and swallowed; SendMsg then
                // returns normally, so CanClient reports the send as true. Other exceptions reach
                // the caller.
                this.loggingService.Warn("No buffer space available to send a given can message. Try to wait a few ms or increase the drivers internal buffer space", LoggerType.Trc);
            }
        }

        public void SetInterFrameDelay(uint delayInMs)
        {
        }

        /// <summary>
        /// Deinitializes the CAN hardware.
        /// </summary>
        private void Deinit()
        {
            filterConfigurationCollection.CollectionChanged -= FilterConfigurationCollection.RefuseCollectionChanges;
            this.stopReadThread = true;
            // holder is null if Init never ran or Deinit already closed it; Deinitialized is
            // raised on every call regardless.
            if (holder != null)
            {
                this.holder.Close();
                this.holder = null;
                this.socket = null;
            }

            this.IsInitialized = false;
            this.Deinitialized?.Invoke(this, new InitializedEventArgs());
        }

        private void OnCanMsgReceived(CanMsgRecvEventArgs e)
        {
            this.CanMsgReceived?.Invoke(this, e);
        }

        private void ReadSocketCan()
        {
            this.loggingService.Info(
                "CanClientPcan",
                "Call readSocketCan()",
                LoggerType.Trc);

            while (!this.stopReadThread)
            {
                // Sized for one CAN FD frame (struct canfd_frame, 72 bytes), since the socket has FD
                // frames enabled; a classic frame fills the first 16. A fresh buffer is used per frame
                // because its data is copied into the message.
                byte[] readBuffer = new byte[72];
                try
                {
                    // Blocks until a frame arrives; the byte count is not used, so the frame is
                    // parsed from the whole buffer.
                    this.socket.Receive(readBuffer, SocketFlags.None);
                }
                catch (OperationCanceledException)
                {
                    // Ends the thread without checking the stop flag.
                    break;
                }
                catch (InvalidOperationException)
                {
                    // ObjectDisposedException derives from InvalidOperationException, so a receive
                    // on a disposed socket lands here too, and the loop re-checks the stop flag.
                    continue;
                }


                NorraLix.SocketCan.CanComLx.CanFrame frame = new NorraLix.SocketCan.CanComLx.CanFrame(readBuffer);

                // The timestamp is the local wall-clock time when the frame is converted, not a
                // time taken from the socket.
                CanMessage canMessage = new CanMessage()
                {
                    Identifier = (uint)frame.Id,
                    Data = frame.Data.ToArray(),
                    Is29BitIdentifier = frame.IsExtendedFrame,
                    IsDataPadded = false,
                    Timestamp = TimeSpan.FromTicks(DateTime.Now.Ticks),
                };
                // Only the identifier is compared: after sending 0x7E0, every received 0x7E0 frame
                // is dropped until a frame with another identifier is sent, while 0x7E8 still
                // passes.
                if (this.lastSend.Id != frame.Id)
                {
                    this.loggingService.Debug(TAG, canMessage.ToString(), LoggerType.Trc);
                    this.OnCanMsgReceived(new CanMsgRecvEventArgs(canMessage));
                }
            }
        }
    }
}
