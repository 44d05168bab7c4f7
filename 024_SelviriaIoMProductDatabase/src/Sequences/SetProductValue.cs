/*
 * Writes one property value to a product and returns the code from the device's acknowledgement.
 * Run starts a background worker that sends a PRODUCT_VALUE frame with the key and value, then
 * waits for an ACKNOWLEDGEMENT whose byte 1 is PRODUCT_VALUE. Both final states complete the
 * awaited task with returnCode, which the acknowledgement handler sets.
 */
using Selviria.IoM.ProductDatabase.Messages;
using RalroRex;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.ProductDatabase.Sequences
{
    public class SetProductValue : BaseSequence<byte>
    {
        readonly byte productId;
        readonly ProductProperty productProperty;
        byte returnCode;

        TaskCompletionSource<byte> taskCompletionSource;

        public SetProductValue(byte productId, ProductProperty productProperty, ProductDbMessageReceiver messageReceiver, ProductDbMessageSender messageSender, ILoggerFactory loggerFactory) :
            base(loggerFactory, messageReceiver, messageSender)
        {
            Logger.LogInformation("Start Sequence: " + GetType().Name);
            this.productId = productId;
            this.productProperty = productProperty;

            // 0xFF is what Run returns when no acknowledgement arrives, for example after a failed
            // send or a timeout.
            returnCode = 0xFF;
                        
            CyclicWorker = new Thread(SequenceCycle)
            {
                Name = "SetProductValueCyclicWorker",
                IsBackground = true
            };
        }

        /// <summary>
        /// Call once per instance, since the worker thread cannot be started twice; the state is
        /// set before Start so the first pass sends.
        /// </summary>
        public override async Task<byte> Run()
        {
            taskCompletionSource = new TaskCompletionSource<byte>();

            SetNewState(SequenceStates.SEND_PRODUCT_VALUE);

            CyclicWorker.Start();

            return await taskCompletionSource.Task.ConfigureAwait(true);
        }

        /// <summary>
        /// Awaits the write instead of blocking on it; a false result moves to the error state.
        /// </summary>
        private async Task SendProductValue()
        {
            ProductValueMessage message = new ProductValueMessage();
            // productProperty.Value must not be null, because the frame length is taken from it.
            var payload = message.Payload(productId, productProperty.Key, productProperty.Value);

            if (await MessageSender.WriteMessage(payload).ConfigureAwait(true))
            {
                SetNewState(SequenceStates.WAIT_PRODUCT_VALUE_RESPONSE);
            }
            else
            {
                Logger.LogError("Send Message failed for " + GetType().Name);
                SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
            }
        }

        /// <summary>
        /// An async void method started as a thread: the thread runs it until the first await that
        /// does not complete synchronously, after which the loop continues on a thread-pool thread,
        /// since a new thread has no synchronization context to return to.
        /// </summary>
        private async void SequenceCycle()
        {
            bool sequenceDone = false;

            while (true)
            {
                switch (State)
                {
                    case SequenceStates.SEND_PRODUCT_VALUE:
                        await SendProductValue().ConfigureAwait(true);
                        break;
                    case SequenceStates.WAIT_PRODUCT_VALUE_RESPONSE:
                        WaitProductValueResponse();
                        break;
                    case SequenceStates.SEQUENCE_FINISHED:
                        taskCompletionSource.SetResult(returnCode);
                        sequenceDone = true;
                        break;
                    case SequenceStates.SEQUENCE_FINISHED_WITH_ERROR:
                        taskCompletionSource.SetResult(returnCode);
                        sequenceDone = true;
                        break;
                    default:
                        Logger.LogError(string.Format("Unknown State {0}. Aborting Sequence", State));
                        SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                        break;
                }

                if (sequenceDone)
                {
                    break;
                }

                // Each pass adds 10 ms to StateTimeElapsed; the time spent awaiting the send is
                // not counted.
                Thread.Sleep(10);

                StateTimeElapsed += 10;

                if (StateTimeElapsed > STATE_TIME_MAX_MS)
                {
                    Logger.LogError(string.Format("Max State Time of {0} reached! Aborting Sequence", STATE_TIME_MAX_MS));
                    SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                }
            }
        }

        /// <summary>
        /// Takes byte 2 of an acknowledgement for PRODUCT_VALUE as the return code;
        /// acknowledgements for other requests are skipped and polling continues, while one shorter
        /// than 3 bytes ends the sequence with an error.
        /// </summary>
        private void WaitProductValueResponse()
        {
            if (GetResponseMessage(MessageTypes.ACKNOWLEDGEMENT, out var response))
            {
                if (response != null)
                {
                    if (response.Value.Data.Length < 3)
                    {
                        Logger.LogError(string.Format("Unexpected message length {0}", response.Value.Data.Length));
                        SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                        return;
                    }

                    if (response.Value.Data[1] == MessageTypes.PRODUCT_VALUE)
                    {
                        returnCode = response.Value.Data[2];

                        SetNewState(SequenceStates.SEQUENCE_FINISHED);
                    }
                }
            }
        }
    }
}
