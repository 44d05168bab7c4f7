/*
 * Reads a single property of one product: sends a get-value request for the key and waits for a
 * PRODUCT_VALUE reply carrying the same product id and key. Run starts a background worker that
 * drives a two-step state machine and awaits a task that the worker completes. The constructor
 * creates productProperty with the key set; Value is assigned only when a matching reply arrives,
 * and both final states return that same object, so after an error or timeout this sequence leaves
 * Value unassigned.
 */
using Selviria.IoM.ProductDatabase.Messages;
using RalroRex;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.ProductDatabase.Sequences
{
    public class ReadProductValue : BaseSequence<ProductProperty>
    {
        private TaskCompletionSource<ProductProperty> taskCompletionSource;
        readonly byte productId;
        /// <summary>
        /// Result object, one per instance; its Key drives both the request and the check of the
        /// reply.
        /// </summary>
        readonly ProductProperty productProperty;

        public ReadProductValue(byte productId, ushort key, ProductDbMessageReceiver messageReceiver, ProductDbMessageSender messageSender, ILoggerFactory loggerFactory)
            : base(loggerFactory, messageReceiver, messageSender)
        {
            Logger.LogInformation("Start Sequence: " + GetType().Name);
            this.productId = productId;
            productProperty = new ProductProperty();
            productProperty.Key = key;

            CyclicWorker = new Thread(SquenceCycle);
            CyclicWorker.Name = "ReadAllProductValuesCyclicWorker";
            CyclicWorker.IsBackground = true;
        }

        /// <summary>
        /// Call once per instance, since the worker thread cannot be started a second time; the
        /// state is set before Start so the first pass sends.
        /// </summary>
        public override async Task<ProductProperty> Run()
        {
            taskCompletionSource = new TaskCompletionSource<ProductProperty>();

            SetNewState(SequenceStates.SEND_GET_PRODUCT_VALUE);

            CyclicWorker.Start();

            await taskCompletionSource.Task.ConfigureAwait(true);

            return taskCompletionSource.Task.Result;
        }

        /// <summary>
        /// Sends the 8-byte request for productId and the key, blocking the worker until the write
        /// completes; a false write result ends the sequence with an error.
        /// </summary>
        private void SendGetProductValue()
        {
            GetProductValueMessage message = new GetProductValueMessage();
            var payload = message.Payload(productId, productProperty.Key);

            var t = MessageSender.WriteMessage(payload);
            t.Wait();

            if (t.Result == true)
            {
                SetNewState(SequenceStates.WAIT_GET_PRODUCT_VALUE_RESPONSE);
            }
            else
            {
                Logger.LogError("Send Message failed for " + GetType().Name);
                SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
            }
        }

        /// <summary>
        /// Polls every 10 ms: the send state runs once, then the wait state runs again on each pass
        /// until a reply arrives, a final state is reached, or StateTimeElapsed passes
        /// STATE_TIME_MAX_MS.
        /// </summary>
        private void SquenceCycle()
        {
            bool endCycle = false;
            while (true)
            {
                switch (State)
                {
                    case SequenceStates.SEND_GET_PRODUCT_VALUE:
                        SendGetProductValue();
                        break;
                    case SequenceStates.WAIT_GET_PRODUCT_VALUE_RESPONSE:
                        WaitGetProductValue();
                        break;
                    case SequenceStates.SEQUENCE_FINISHED:
                        taskCompletionSource.SetResult(productProperty);
                        endCycle = true;
                        break;
                    case SequenceStates.SEQUENCE_FINISHED_WITH_ERROR:
                        // Completes with the same object as on success.
                        taskCompletionSource.SetResult(productProperty);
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
        /// Reply layout: byte 1 is the product id, bytes 2 and 3 the key in machine byte order, and
        /// bytes 4 onward the value. For example 09 41 02 01 AA BB on a little-endian machine is
        /// product 0x41, key 0x0102 and value AA BB, while a 4-byte reply gives an empty value. A
        /// reply for another product or key ends the sequence with an error rather than waiting for
        /// a further reply.
        /// </summary>
        private void WaitGetProductValue()
        {
            if (GetResponseMessage(MessageTypes.PRODUCT_VALUE, out var ans))
            {
                if (ans != null)
                {
                    if (ans.Value.Data.Length < 4)
                    {
                        Logger.LogError(String.Format("Unexpected message length {0}", ans.Value.Data.Length));
                        SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                        return;
                    }

                    if (productId == ans.Value.Data[1])
                    {
                        if (productProperty.Key == BitConverter.ToUInt16(ans.Value.Data, 2))
                        {
                            // Copies everything after the 4-byte header, so the value length
                            // follows the reply length.
                            var value = new Byte[ans.Value.Data.Length - 4];
                            Buffer.BlockCopy(ans.Value.Data, 4, value, 0, ans.Value.Data.Length - 4);
                            productProperty.Value = value;

                            Logger.LogDebug(String.Format("property {0:X4} set to value {1}", productProperty.Key, BitConverter.ToString(value)));

                            SetNewState(SequenceStates.SEQUENCE_FINISHED);
                        }
                        else
                        {
                            Logger.LogError(String.Format("Unexpected key {0:X4}", productProperty.Key));
                            SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                        }
                    }
                    else
                    {
                        Logger.LogError(String.Format("Unexpected key {0:X4}", productId));
                        SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                    }
                }
            }
        }

    }
}
