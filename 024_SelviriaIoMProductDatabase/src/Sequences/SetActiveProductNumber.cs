/*
 * Tells the device which product is active and returns the code from its acknowledgement. Run
 * starts a background worker that sends the set-active request, then polls for an ACKNOWLEDGEMENT
 * that names SET_ACTIVE_PRODUCT_ID, and awaits the task the worker completes. returnCode is the
 * state shared between the reply handler and the final states that hand it back.
 */
using Selviria.IoM.ProductDatabase.Messages;
using RalroRex;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.ProductDatabase.Sequences
{
    public class SetActiveProductNumber : BaseSequence<byte>
    {
        readonly byte productId;
        /// <summary>
        /// Holds byte 2 of the acknowledgement; without one, as after a failed send or a timeout,
        /// it keeps the byte default 0, and that is what Run returns.
        /// </summary>
        byte returnCode;

        TaskCompletionSource<byte> taskCompletionSource;
        
        public SetActiveProductNumber(byte productId, ProductDbMessageReceiver messageReceiver, ProductDbMessageSender messageSender, ILoggerFactory loggerFactory)
            : base(loggerFactory, messageReceiver, messageSender)
        {
            Logger.LogInformation("Start Sequence: " + GetType().Name);
            this.productId = productId;

            CyclicWorker = new Thread(SequenceCycle);
            CyclicWorker.Name = "SetActiveProductNumberCyclicWorker";
            CyclicWorker.IsBackground = true;
        }

        /// <summary>
        /// Call once per instance, because the worker thread can only be started once; the state is
        /// set before Start so the first pass sends the request.
        /// </summary>
        public override async Task<byte> Run()
        {
            taskCompletionSource = new TaskCompletionSource<byte>();

            SetNewState(SequenceStates.SEND_SET_ACTIVE_PRODUCT_ID);
         
            CyclicWorker.Start();
            
            await taskCompletionSource.Task.ConfigureAwait(true);

            return taskCompletionSource.Task.Result;
        }
        
        /// <summary>
        /// Sends the 8-byte request, blocking the worker until the write completes; a failed write
        /// goes straight to the error state.
        /// </summary>
        private void SendSetActiveProductId()
        {
            SetActiveProductNumberMessage message = new SetActiveProductNumberMessage();
            var payload = message.Payload(productId);
            
            var t = MessageSender.WriteMessage(payload);
            t.Wait();

            if (t.Result == true)
            {
                SetNewState(SequenceStates.WAIT_SET_ACTIVE_PRODUCT_ID_RESPONSE);
            }
            else
            {
                Logger.LogError("Send Message failed for " + GetType().Name);
                SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
            }

        }
        
        /// <summary>
        /// Polls every 10 ms, adding each pass to StateTimeElapsed, and forces the error state once
        /// STATE_TIME_MAX_MS is exceeded; both final states complete the task with returnCode.
        /// </summary>
        private void SequenceCycle()
        {
            bool endCycle = false;
            while (true)
            {
                switch (State)
                {
                    case SequenceStates.SEND_SET_ACTIVE_PRODUCT_ID:
                        SendSetActiveProductId();
                        break;
                    case SequenceStates.WAIT_SET_ACTIVE_PRODUCT_ID_RESPONSE:
                        WaitSetActiveProductIdResponse();
                        break;
                    case SequenceStates.SEQUENCE_FINISHED:
                        taskCompletionSource.SetResult(returnCode);
                        endCycle = true;
                        break;
                    case SequenceStates.SEQUENCE_FINISHED_WITH_ERROR:
                        taskCompletionSource.SetResult(returnCode);
                        endCycle = true;
                        break;
                    default:
                        Logger.LogError(String.Format("Unknown State {0}. Aborting Sequence", State));
                        SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                        break;
                }

                if (endCycle)
                {
                    break;
                }

                Thread.Sleep(10);
                StateTimeElapsed += 10;

                if (StateTimeElapsed > STATE_TIME_MAX_MS)
                {
                    Logger.LogError(String.Format("Max State Time of {0} reached! Aborting Sequence", STATE_TIME_MAX_MS));
                    SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                }

            }
        }

        /// <summary>
        /// An acknowledgement's byte 1 names the request it answers and byte 2 carries the return
        /// code. One for another request type leaves the state unchanged, so polling continues; a
        /// reply shorter than 3 bytes ends the sequence with an error.
        /// </summary>
        private void WaitSetActiveProductIdResponse()
        {
            if (GetResponseMessage(MessageTypes.ACKNOWLEDGEMENT, out var ans))
            {
                if (ans != null)
                {
                    if (ans.Value.Data.Length < 3)
                    {
                        Logger.LogError(String.Format("Unexpected message length {0}", ans.Value.Data.Length));
                        SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                        return;
                    }

                    if (ans.Value.Data[1] == MessageTypes.SET_ACTIVE_PRODUCT_ID)
                    {
                        returnCode = ans.Value.Data[2];
                        SetNewState(SequenceStates.SEQUENCE_FINISHED);
                    }
                }

            }

        }

    }
}
