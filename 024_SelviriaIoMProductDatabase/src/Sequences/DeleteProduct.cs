/*
 * Deletes one product on the device. Run sets the first state, starts a background worker thread
 * and awaits a TaskCompletionSource. The worker sends the delete request and then polls for a 0xFE
 * acknowledgement whose byte 1 is 0x0B, taking byte 2 as the result. Both end states complete the
 * task with returnCode, which stays 0 on any error or timeout.
 */
using System.Threading.Tasks;
using RalroRex;
using Selviria.IoM.ProductDatabase.Messages;
using Microsoft.Extensions.Logging;
using System.Runtime.CompilerServices;
using System.Threading;

// Allow joined access testing if required
[assembly: InternalsVisibleTo("IoMDataService_Tests")]

namespace Selviria.IoM.ProductDatabase.Sequences
{
    public class DeleteProduct : BaseSequence<byte>
    {
        private readonly byte productId;
        /// <summary>
        /// Set only from a matching acknowledgement; otherwise the default 0 is returned.
        /// </summary>
        private byte returnCode;
        /// <summary>
        /// Created in Run before the worker starts, so the worker's SetResult always has a task to
        /// complete.
        /// </summary>
        private TaskCompletionSource<byte> taskCompletionSource;

        public DeleteProduct(byte productId, ProductDbMessageReceiver messageReceiver, ProductDbMessageSender messageSender, ILoggerFactory loggerFactory)
            : base(loggerFactory, messageReceiver, messageSender)
        {
            this.Logger.LogInformation($"Start Sequence: DeleteProduct");

            this.productId = productId;

            // The thread is only constructed here; Run starts it. Because a thread can start only
            // once, each instance supports a single Run.
            this.CyclicWorker = new Thread(this.SquenceCycle);
            this.CyclicWorker.Name = "DeleteProductCyclicWorker";
            this.CyclicWorker.IsBackground = true;
        }

        public override async Task<byte> Run()
        {
            this.taskCompletionSource = new TaskCompletionSource<byte>();

            // The state must be set before Start, so the worker's first cycle sends the request.
            this.SetNewState(SequenceStates.SEND_DELETE_PRODUCT);

            this.CyclicWorker.Start();

            await this.taskCompletionSource.Task.ConfigureAwait(true);

            return this.taskCompletionSource.Task.Result;
        }

        private void SendDeleteProduct()
        {
            DeleteProductMessage message = new DeleteProductMessage();
            byte[] payLoad = message.Payload(this.productId);

            // Blocks the worker thread until the bus write finishes, so the state changes only
            // after the result is known.
            Task<bool> sentMsg = this.MessageSender.WriteMessage(payLoad);

            sentMsg.Wait();

            if (sentMsg.Result)
            {
                this.SetNewState(SequenceStates.WAIT_DELETE_PRODUCT_RESPONSE);
                return;
            }

            this.Logger.LogError("Send Message failed for " + this.GetType().Name);
            this.SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
        }

        /// <summary>
        /// Each pass handles the current state, then sleeps CYCLE_TIME_MS and adds it to the state
        /// timer. If no acknowledgement arrives, the wait state times out after about 510 ms and
        /// the task completes with 0.
        /// </summary>
        private void SquenceCycle()
        {
            var stopLoop = false;

            while (true)
            {
                switch (this.State)
                {
                    case SequenceStates.SEND_DELETE_PRODUCT:
                        this.SendDeleteProduct();
                        break;

                    case SequenceStates.WAIT_DELETE_PRODUCT_RESPONSE:
                        this.WaitDeleteProductResponse();
                        break;

                    // Completing the task lets Run return; the loop then exits and the thread
                    // ends.
                    case SequenceStates.SEQUENCE_FINISHED:
                        this.taskCompletionSource.SetResult(this.returnCode);
                        stopLoop = true;
                        break;

                    case SequenceStates.SEQUENCE_FINISHED_WITH_ERROR:
                        this.taskCompletionSource.SetResult(this.returnCode);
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

        private void WaitDeleteProductResponse()
        {
            // 0xFE is the expected type here, so GetResponseMessage returns it instead of taking
            // its error path. With no message yet nothing changes, and the state timer keeps
            // counting.
            if (this.GetResponseMessage(0xFE, out var message) && message.HasValue)
            {
                // For example, {0xFE, 0x0B, 0x00} finishes with code 0x00, while {0xFE, 0x0C,
                // 0x01} or a two-byte acknowledgement ends with an error.
                if (message.Value.Data.Length > 2 && message.Value.Data[1] == 0x0B)
                {
                    this.returnCode = message.Value.Data[2];
                    this.SetNewState(SequenceStates.SEQUENCE_FINISHED);
                    return;
                }

                this.Logger.LogError("Send Message failed for " + this.GetType().Name);
                this.SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
            }
        }
    }
}
