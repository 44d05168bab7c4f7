/*
 * Reads every property of one product in two phases. It first requests product info and waits for
 * a 0x06 response, which gives the property count and the state byte and creates that many empty
 * properties. It then requests all values and collects 0x09 responses, each filling the next empty
 * property in arrival order. Both end states complete the task with the same Product, so after an
 * error or timeout the caller gets whatever was filled so far.
 */
using System.Threading.Tasks;
using RalroRex;
using Selviria.IoM.ProductDatabase.Messages;
using Microsoft.Extensions.Logging;
using System.Runtime.CompilerServices;
using System.Threading;
using System;

// Allow joined access testing if required
[assembly: InternalsVisibleTo("IoMDataService_Tests")]

namespace Selviria.IoM.ProductDatabase.Sequences
{
    public class ReadAllProductValues : BaseSequence<Product>
    {
        /// <summary>
        /// Created with the requested id in the constructor, filled only by the worker thread, and
        /// handed to the caller when the task completes.
        /// </summary>
        private readonly Product product;
        private TaskCompletionSource<Product> taskCompletionSource;

        public ReadAllProductValues(byte productId, ProductDbMessageReceiver messageReceiver, ProductDbMessageSender messageSender, ILoggerFactory loggerFactory)
            : base(loggerFactory, messageReceiver, messageSender)
        {
            this.Logger.LogInformation("Start Sequence: " + this.GetType().Name);

            this.product = new Product(productId);

            this.CyclicWorker = new Thread(this.SquenceCycle);
            this.CyclicWorker.Name = "ReadAllProductValuesCyclicWorker";
            this.CyclicWorker.IsBackground = true;
        }

        public override async Task<Product> Run()
        {
            this.taskCompletionSource = new TaskCompletionSource<Product>();

            // The sequence always starts with the info request, because the value phase needs the
            // property list it creates.
            this.SetNewState(SequenceStates.SEND_GET_PRODUCT_INFO);

            this.CyclicWorker.Start();

            await this.taskCompletionSource.Task.ConfigureAwait(true);

            return this.taskCompletionSource.Task.Result;
        }

        /// <summary>
        /// Reached only after a matching info response, once the empty properties exist.
        /// </summary>
        private void SendGetAllProductValues()
        {
            GetAllProductValuesMessage message = new GetAllProductValuesMessage();
            byte[] payLoad = message.Payload(this.product.ProduktId);

            Task<bool> sentMsg = this.MessageSender.WriteMessage(payLoad);

            sentMsg.Wait();

            if (sentMsg.Result)
            {
                this.SetNewState(SequenceStates.WAIT_GET_ALL_PRODUCT_VALUES_RESPONSE);
                return;
            }

            this.Logger.LogError("Send Message failed for " + this.GetType().Name);
            this.SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
        }

        private void SendGetProductInfo()
        {
            GetProductInfoMessage message = new GetProductInfoMessage();

            // Request product info for specified product
            byte[] payLoad = message.Payload(this.product.ProduktId);

            Task<bool> sentMsg = this.MessageSender.WriteMessage(payLoad);

            sentMsg.Wait();

            if (sentMsg.Result)
            {
                this.SetNewState(SequenceStates.WAIT_GET_PRODUCT_INFO_RESPONSE);
                return;
            }

            this.Logger.LogError("Send Message failed for " + this.GetType().Name);
            this.SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
        }

        /// <summary>
        /// The 500 ms limit applies per state. All 0x09 responses must therefore arrive within
        /// about 510 ms of entering the value-wait state, since filling a property does not reset
        /// the timer.
        /// </summary>
        private void SquenceCycle()
        {
            var stopLoop = false;

            while (true)
            {
                switch (this.State)
                {
                    case SequenceStates.SEND_GET_PRODUCT_INFO:
                        this.SendGetProductInfo();
                        break;

                    case SequenceStates.WAIT_GET_PRODUCT_INFO_RESPONSE:
                        this.WaitGetProductInfoResponse();
                        break;

                    case SequenceStates.SEND_GET_ALL_PRODUCT_VALUES:
                        this.SendGetAllProductValues();
                        break;

                    case SequenceStates.WAIT_GET_ALL_PRODUCT_VALUES_RESPONSE:
                        this.WaitGetAllProductValuesResponse();
                        break;

                    // Both end states hand back the product object; only the log tells success
                    // from failure.
                    case SequenceStates.SEQUENCE_FINISHED:
                        this.taskCompletionSource.SetResult(this.product);
                        stopLoop = true;
                        break;

                    case SequenceStates.SEQUENCE_FINISHED_WITH_ERROR:
                        this.taskCompletionSource.SetResult(this.product);
                        stopLoop = true;
                        break;

                    default:
                        this.Logger.LogError($"Unknown State {this.State}. Aborting Sequence");
                        this.SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                        break;
                }

                if (stopLoop)
                {
                    break;
                }

                Thread.Sleep(CYCLE_TIME_MS);
                this.StateTimeElapsed += CYCLE_TIME_MS;

                if (this.StateTimeElapsed > STATE_TIME_MAX_MS)
                {
                    this.Logger.LogError($"Max State Time of {STATE_TIME_MAX_MS} reached! Aborting Sequence");
                    this.SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                }
            }
        }

        /// <summary>
        /// Up to 10 responses are taken per 10 ms cycle, and each GetResponseMessage call discards
        /// non-0x09 messages on the way. The layout is: byte 0 is the type, byte 1 the product id,
        /// bytes 2–3 the key in BitConverter's platform byte order, and bytes 4 onward the value.
        /// On a little-endian machine, {0x09, 0x03, 0x10, 0x00, 0xAA, 0xBB} gives key 0x0010 and
        /// value {AA BB}. A 4-byte message gives an empty value.
        /// </summary>
        private void WaitGetAllProductValuesResponse()
        {
            for (int sequenceValueResponseCount = 0; sequenceValueResponseCount < 10; sequenceValueResponseCount++)
            {
                if (this.GetResponseMessage(0x09, out var message) && message.HasValue)
                {
                    if (message.Value.Data.Length < 4)
                    {
                        this.Logger.LogError($"Product value response too short: {message.Value.Data.Length} bytes");
                        this.SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                        return;
                    }

                    // A response for another product id aborts the whole sequence instead of being
                    // skipped.
                    if (this.product.ProduktId == message.Value.Data[1])
                    {
                        // Only the first property with KeySet false is filled. Extra responses
                        // find no free slot and are dropped, but they still reach the completion
                        // check.
                        foreach (var property in this.product.Properties)
                        {
                            if (property.KeySet == false)
                            {
                                // Get property key
                                property.Key = BitConverter.ToUInt16(message.Value.Data, 2);

                                // Get property value
                                byte[] valueBuffer = new byte[message.Value.Data.Length - 4];
                                Buffer.BlockCopy(message.Value.Data, 4, valueBuffer, 0, message.Value.Data.Length - 4);
                                property.Value = valueBuffer;

                                this.Logger.LogDebug($"property {property.Key:X4} set to value {BitConverter.ToString(valueBuffer)}");

                                break;
                            }
                        }

                        // Check if all properties are collected?
                        var allCollected = true;

                        // Completion is checked only after a matching 0x09 response. With a
                        // property count of 0, the sequence finishes on the first such response,
                        // or times out if none comes.
                        foreach (var property in this.product.Properties)
                        {
                            if (property.KeySet == false)
                            {
                                allCollected = false;
                                break;
                            }
                        }

                        if (allCollected)
                        {
                            this.SetNewState(SequenceStates.SEQUENCE_FINISHED);
                            return;
                        }
                    }
                    else
                    {
                        this.Logger.LogError($"Unexpected ProductId {this.product.ProduktId} inside Message");
                        this.SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Needs at least 5 bytes: type, product id, a 16-bit property count at bytes 2–3 and the
        /// state at byte 4. For example, {0x06, 0x03, 0x02, 0x00, 0x00} on a little-endian machine
        /// creates 2 empty properties with state 0x00.
        /// </summary>
        private void WaitGetProductInfoResponse()
        {
            if (this.GetResponseMessage(0x06, out var message) && message.HasValue)
            {
                if (message.Value.Data.Length < 5)
                {
                    this.Logger.LogError($"Product info response too short: {message.Value.Data.Length} bytes");
                    this.SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                    return;
                }

                if (this.product.ProduktId == message.Value.Data[1])
                {
                    ushort propertyCount = BitConverter.ToUInt16(message.Value.Data, 2);

                    // Create all properties (without property values yet)
                    for (ushort propertyCounter = 0; propertyCounter < propertyCount; propertyCounter++)
                    {
                        ProductProperty newProperty = new ProductProperty();
                        this.product.Properties.Add(newProperty);
                    }

                    // Get product state in byte 4
                    this.product.SetProductState(message.Value.Data[4]);

                    this.SetNewState(SequenceStates.SEND_GET_ALL_PRODUCT_VALUES);
                    return;
                }

                // A mismatched product id ends the sequence with an error and no log entry.
                this.SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
            }
        }
    }
}
