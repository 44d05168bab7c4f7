/*
 * Base for the request/response state machines. The constructor subscribes to the receiver, whose
 * handler copies each forwarded message into a concurrent queue. A derived class's worker thread
 * polls that queue with GetResponseMessage every CYCLE_TIME_MS, moving between states with
 * SetNewState. Every state change restarts StateTimeElapsed. Reaching a finished state detaches
 * the handler again, so messages arriving afterwards are no longer queued.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using RalroRex;
using Selviria.IoM.AppFramework.Core.Messaging;
using Microsoft.Extensions.Logging;

// Allow joined access testing if required
[assembly: InternalsVisibleTo("IoMDataService_Tests")]

namespace Selviria.IoM.ProductDatabase.Sequences
{
    public abstract class BaseSequence<T>
    {
        /// <summary>
        /// Derived loops add 10 ms per cycle and abort once a state lasts over 500 ms, which
        /// happens after the 51st sleep (510 ms).
        /// </summary>
        protected const int CYCLE_TIME_MS = 10;
        protected const int STATE_TIME_MAX_MS = 500;
        private SequenceStates state;

        protected BaseSequence(ILoggerFactory loggerFactory, ProductDbMessageReceiver messageReceiver, ProductDbMessageSender messageSender)
        {
            this.Logger = loggerFactory.CreateLogger("ProductDatabase");
            this.StateTimeElapsed = 0;
            this.J1939MessageQueue = new ConcurrentQueue<J1939Message>();
            this.MessageReceiver = messageReceiver;
            // Detached in SetNewState once the sequence has finished, so the receiver does not keep
            // finished sequences.
            this.MessageReceiver.J1939MessageReceived += this.J1939MessagesReceived;
            this.MessageSender = messageSender;
        }

        protected Thread CyclicWorker { get; set; }

        protected ConcurrentQueue<J1939Message> J1939MessageQueue { get; }

        protected ILogger Logger { get; set; }

        protected ProductDbMessageReceiver MessageReceiver { get; }

        protected ProductDbMessageSender MessageSender { get; }

        /// <summary>
        /// The setter clears StateTimeElapsed, so the timeout is measured per state, not per
        /// sequence.
        /// </summary>
        protected SequenceStates State
        {
            get => this.state;
            set
            {
                this.StateTimeElapsed = 0;
                this.state = value;
            }
        }

        protected int StateTimeElapsed { get; set; }

        public abstract Task<T> Run();

        /// <summary>Get first response with specified message type</summary>
        /// <param name="messageType">the expected message type</param>
        /// <param name="outJ1939Message">the J1939Message or null if queue is empty or no message with expected type is inside</param>
        /// <returns>true: expected message is in message queue, false: expected message is missing</returns>
        protected bool GetResponseMessage(byte messageType, out J1939Message? outJ1939Message)
        {
            var found = false;
            outJ1939Message = null;

            while (this.J1939MessageQueue.Count > 0)
            {
                if (this.J1939MessageQueue.TryDequeue(out var message))
                {
                    outJ1939Message = message;

                    if (message.Data.Length != 0)
                    {
                        if (message.Data[0] == messageType)
                        {
                            found = true;
                            break;
                        }

                        // An unrequested 0xFE message ends the sequence with an error. Its byte 2
                        // is logged as the error code when present.
                        if ((message.Data[0] != messageType) && (message.Data[0] == 0xFE))
                        {
                            if (message.Data.Length > 2)
                            {
                                var errorCode = (byte)message.Data[2];
                                this.Logger.LogError($"Ack response Error Code: {errorCode}");
                            }
                            else
                            {
                                this.Logger.LogError($"Ack response too short: {message.Data.Length} bytes");
                            }

                            this.SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                            break;
                        }

                        if ((message.Data[0] != messageType) && (message.Data[0] != 0xFF))
                        {
                            this.Logger.LogWarning($"Unexpected Message Type received: {messageType}");
                        }
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Finishing in either end state unsubscribes from the receiver. This must happen before
        /// the worker leaves its loop, or the receiver would keep the sequence reachable.
        /// </summary>
        protected void SetNewState(SequenceStates state)
        {
            this.Logger.LogInformation($"Set new State: {state}");

            this.State = state;
            this.StateTimeElapsed = 0;

            if (state == SequenceStates.SEQUENCE_FINISHED || state == SequenceStates.SEQUENCE_FINISHED_WITH_ERROR)
            {
                this.MessageReceiver.J1939MessageReceived -= this.J1939MessagesReceived;
            }
        }

        /// <summary>
        /// Runs on the thread that raises the receiver's event, not on the worker. The concurrent
        /// queue is what lets the two threads share messages.
        /// </summary>
        private void J1939MessagesReceived(object sender, MessageEventArgs<J1939Message> e)
        {
            J1939Message message = new J1939Message()
            {
                Identifier = e.Message.Identifier,
                Src = e.Message.Src,
                Dest = e.Message.Dest,
                Pgn = e.Message.Pgn,
                Data = e.Message.Data,
                Prio = e.Message.Prio
            };

            this.J1939MessageQueue.Enqueue(message);
        }
    }
}
