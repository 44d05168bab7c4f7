/*
 * Discovers how the device's products are laid out, walking a chain of request and reply messages
 * from a state machine on a background thread. Run starts the worker in SEND_GET_NUMBER_OF_DB and
 * awaits a task that the worker completes. The steps go from the database count to info for each
 * database, then info for each product, each time sending for the first entry not yet filled and
 * returning to the send state until none is left. productDataBaseList is the state they share: the
 * count reply creates the databases, each database reply adds products, each product reply adds
 * properties and a state. Each pass sleeps 10 ms, and once StateTimeElapsed passes
 * STATE_TIME_MAX_MS the error state ends the run.
 */
using Selviria.IoM.ProductDatabase.Messages;
using RalroRex;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.ProductDatabase.Sequences
{
    public class ReadDatabaseStructure : BaseSequence<List<ProductDataBase>>
    {
        /// <summary>
        /// The result being built: created here, emptied and refilled from the database-count
        /// reply, then filled in place by the later replies, all from the worker thread.
        /// </summary>
        readonly List<ProductDataBase> productDataBaseList;

        /// <summary>
        /// Created in Run; the worker completes it from either final state, after which Run
        /// resumes.
        /// </summary>
        TaskCompletionSource<List<ProductDataBase>> taskCompletionSource;

        public ReadDatabaseStructure(ProductDbMessageReceiver messageReceiver, ProductDbMessageSender messageSender, ILoggerFactory loggerFactory)
            : base(loggerFactory, messageReceiver, messageSender)
        {
            Logger.LogInformation("Start Sequence: " + GetType().Name);
            productDataBaseList = new List<ProductDataBase>();
            // The worker is only created here and started in Run; IsBackground keeps it from
            // holding the process open if the sequence never finishes.
            CyclicWorker = new Thread(SquenceCycle);
            CyclicWorker.Name = "ReadDatabaseStructureCyclicWorker";
            CyclicWorker.IsBackground = true;
        }

        /// <summary>
        /// Call once per instance, because the same Thread object cannot be started twice. The
        /// state is set before Start so the worker's first pass already sends the first request.
        /// </summary>
        public override async Task<List<ProductDataBase>> Run()
        {
            taskCompletionSource = new TaskCompletionSource<List<ProductDataBase>>();

            SetNewState(SequenceStates.SEND_GET_NUMBER_OF_DB);
            
            CyclicWorker.Start();

            await taskCompletionSource.Task.ConfigureAwait(true);

            // The task has already completed at this point, so Result returns without blocking.
            return taskCompletionSource.Task.Result;

        }

        /// <summary>
        /// Takes the database number from the top three bits of a product id, e.g. 0x45 (0100 0101)
        /// &amp; 0xE0 gives 0x40, and shifting right by 5 gives 2.
        /// </summary>
        private static byte GetDatabaseNumber(byte productId)
        {
            return (byte) ((productId & 0xE0) >> 5);
        }

        /// <summary>
        /// Inverse of GetDatabaseNumber: the database number goes into bits 5 to 7 and the product
        /// number into the low bits, e.g. database 2 and product 5 give (2 &lt;&lt; 5) | 5 = 0x45.
        /// </summary>
        private static byte GetProductId(byte dataBaseNumber, byte productNumber)
        {
            return (byte)((dataBaseNumber << 5) | productNumber);
        }

        /// <summary>
        /// Asks for the first database whose DataBaseIdSet is still false and nothing else, so one
        /// request is outstanding at a time; WaitGetDbInfoResponse sends the loop back here while
        /// such databases remain. If none is pending, as when zero databases were reported, nothing
        /// is sent and the state stays until the timeout moves it to the error state.
        /// </summary>
        private void SendGetDbInfo()
        {
            for (var i = 0; i < productDataBaseList.Count; i++)
            {
                if (productDataBaseList[i].DataBaseIdSet == false)
                {
                    GetDbInfoMessage message = new GetDbInfoMessage();
                    // Product number 0 leaves just the database number in the top bits, e.g.
                    // database 1 gives 0x20; the reply handler takes the database number from the
                    // second byte of the reply.
                    var payload = message.Payload(GetProductId(productDataBaseList[i].DataBaseNumber, 0));

                    var t = MessageSender.WriteMessage(payload);
                    // Wait blocks the worker thread, not Run's caller; a false write result ends
                    // the sequence with an error.
                    t.Wait();

                    if (t.Result == true)
                    {
                        SetNewState(SequenceStates.WAIT_GET_DB_INFO_RESPONSE);
                    }
                    else
                    {
                        Logger.LogError("Send Message failed for " + GetType().Name);
                        SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// First step of the chain: sends the database-count request and, once it is written, moves
        /// on to wait for the count reply.
        /// </summary>
        private void SendGetNumberOfDb()
        {
            GetNumberOfDbMessage message = new GetNumberOfDbMessage();
            var payload = message.Payload();
           
            var t = MessageSender.WriteMessage(payload);
            t.Wait();

            if (t.Result == true)
            {
                SetNewState(SequenceStates.WAIT_GET_NUMBER_OF_DB_RESPONSE); 
            }
            else
            {
                Logger.LogError("Send Message failed for " + GetType().Name);
                SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
            }
        }

        /// <summary>
        /// Scans databases in list order and their products in order for the first product whose
        /// ProductStateSet is false, sends one info request for it, and uses found to leave both
        /// loops. With no pending product, for example when every database reported zero products,
        /// nothing is sent and the state stays until the timeout.
        /// </summary>
        private void SendGetProductInfo()
        {
            bool found = false;

            foreach (var database in productDataBaseList)
            {
                foreach (var product in database.Products)
                {
                    if (product.ProductStateSet == false)
                    {
                        GetProductInfoMessage message = new GetProductInfoMessage();
                        var payload = message.Payload(product.ProduktId);
                        Logger.LogInformation("Sending Message " + BitConverter.ToString(payload));
                        var t = MessageSender.WriteMessage(payload);
                        t.Wait();

                        if (t.Result == true)
                        {
                            SetNewState(SequenceStates.WAIT_GET_PRODUCT_INFO_RESPONSE);
                        }
                        else
                        {
                            Logger.LogError("Sending Message " + BitConverter.ToString(payload) + " failed for " + GetType().Name);
                            SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                            
                        }

                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    break;
                }
            }
        }
 
        /// <summary>
        /// Worker loop: each pass runs the handler for the current state; send handlers move to the
        /// matching WAIT state after a successful write, and wait handlers leave the state
        /// unchanged until their reply shows up, so they are polled again on every pass.
        /// </summary>
        private void SquenceCycle()
        {

            bool endCycle = false;
            while (true)
            {
                switch (State)
                {
                    case SequenceStates.SEND_GET_NUMBER_OF_DB:
                        SendGetNumberOfDb();
                        break;
                    case SequenceStates.WAIT_GET_NUMBER_OF_DB_RESPONSE:
                        WaitGetNumberOfDbResponse();
                        break;
                    case SequenceStates.SEND_GET_DB_INFO:
                        SendGetDbInfo();
                        break;
                    case SequenceStates.WAIT_GET_DB_INFO_RESPONSE:
                        WaitGetDbInfoResponse();
                        break;
                    case SequenceStates.SEND_GET_PRODUCT_INFO:
                        SendGetProductInfo();
                        break;
                    case SequenceStates.WAIT_GET_PRODUCT_INFO_RESPONSE:
                        WaitGetProductInfoResponse();
                        break;
                    case SequenceStates.SEQUENCE_FINISHED:
                        // Both final states hand back productDataBaseList; after an error it holds
                        // whatever was filled in before the failure.
                        taskCompletionSource.SetResult(productDataBaseList);
                        endCycle = true;
                        break;
                    case SequenceStates.SEQUENCE_FINISHED_WITH_ERROR:
                        taskCompletionSource.SetResult(productDataBaseList);
                        endCycle = true;
                        break;
                    // Any state this sequence does not drive, such as IDLE, is handled as a
                    // failure.
                    default:
                        Logger.LogError(String.Format("Unknown State {0}. Aborting Sequence", State));
                        SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                        break;
                }

                // Leaving before the sleep and the timeout check lets a finished sequence return
                // without a further delay.
                if (endCycle)
                {
                    break;
                }

                Thread.Sleep(10);
                // The counter grows by the nominal 10 ms per pass; time spent inside handlers,
                // such as blocking sends, is not added.
                StateTimeElapsed += 10;

                // Once the limit is passed the next pass sees the error state and completes the
                // task.
                if (StateTimeElapsed > STATE_TIME_MAX_MS)
                {
                    Logger.LogError(String.Format("Max State Time of {0} reached! Aborting Sequence", STATE_TIME_MAX_MS));
                    SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                }

            }
        }

        /// <summary>
        /// Handles one database-info reply: byte 1 is a product id whose top bits give the database
        /// number, bytes 2 and 3 the product count and bytes 4 to 7 the database id, both read in
        /// machine byte order. A reply for a database number not in the list changes nothing, and
        /// the rescan below sends the same pending request again.
        /// </summary>
        private void WaitGetDbInfoResponse()
        {
            if (GetResponseMessage(MessageTypes.GET_DB_INFO_RESPONSE, out var response))
            {
                if (response != null)
                {
                    // At least eight bytes are needed because the database id is read from bytes 4
                    // to 7.
                    if (response.Value.Data.Length < 8)
                    {
                        Logger.LogError(String.Format("Unexpected message length {0}", response.Value.Data.Length));
                        SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                        return;
                    }

                    var databaseNumber = GetDatabaseNumber(response.Value.Data[1]);

                    bool found = false;

                    foreach (var database in productDataBaseList)
                    {
                        if (database.DataBaseNumber == databaseNumber)
                        {
                            // A second reply for a database that already has its id ends the
                            // sequence with an error instead of adding its products twice.
                            if (database.DataBaseIdSet == false)
                            {
                                database.DataBaseId = BitConverter.ToUInt32(response.Value.Data, 4);

                                var numberOfProducts = BitConverter.ToUInt16(response.Value.Data, 2);
                                // Creates one Product per reported product, with ids built from
                                // the database number and the index, e.g. database 1 with 3
                                // products gives 0x20, 0x21 and 0x22.
                                for (var i = 0; i < numberOfProducts; i++)
                                {
                                    byte productNumber = (byte)i; Product product = new Product(GetProductId(databaseNumber, productNumber));
                                    database.Products.Add(product);
                                }
                                found = true;
                                break;
                            }
                            else
                            {
                                Logger.LogError(String.Format("Database {0} has already been initialized", databaseNumber));
                                SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                                return;
                            }
                        }
                    }
                    // Picks the next step by rescanning: any database still without an id sends
                    // the loop back to SEND_GET_DB_INFO, otherwise product info is requested next.
                    found = true;
                    for (var i = 0; i < productDataBaseList.Count; i++)
                    {
                        if (productDataBaseList[i].DataBaseIdSet == false)
                        {
                            found = false;
                            SetNewState(SequenceStates.SEND_GET_DB_INFO);
                            break;
                        }
                    }

                    if (found)
                    {
                        SetNewState(SequenceStates.SEND_GET_PRODUCT_INFO);
                    }
                }
                

            }
        }

        /// <summary>
        /// Handles the database-count reply, whose byte 1 is the count; databases are numbered 0 to
        /// count - 1, so a count of 3 gives databases 0, 1 and 2, and a count of 0 leaves the list
        /// empty.
        /// </summary>
        private void WaitGetNumberOfDbResponse()
        {
            if (GetResponseMessage(MessageTypes.GET_NUMBER_OF_DB_RESPONSE, out var ans))
            {
                if (ans != null)
                {
                    if (ans.Value.Data.Length < 2)
                    {
                        Logger.LogError(String.Format("Unexpected message length {0}", ans.Value.Data.Length));
                        SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                        return;
                    }

                    // Clearing first keeps the list equal to the reported count even if entries
                    // were added before.
                    productDataBaseList.Clear();
                    var numberOfDatabases = ans.Value.Data[1];
                    for (byte i = 0; i < numberOfDatabases; i++)
                    {
                        ProductDataBase db = new ProductDataBase(i);
                        productDataBaseList.Add(db);
                    }
                    SetNewState(SequenceStates.SEND_GET_DB_INFO);
                }
            }
        }

        /// <summary>
        /// Handles one product-info reply: byte 1 is the full product id, bytes 2 and 3 the
        /// property count in machine byte order, and byte 4 the product state. A reply whose id
        /// matches no known product changes nothing before the rescan below.
        /// </summary>
        private void WaitGetProductInfoResponse()
        {

            if (GetResponseMessage(MessageTypes.GET_PRODUCT_INFO_RESPONSE, out var response))
            {
                if (response != null)
                {
                    if (response.Value.Data.Length < 5)
                    {
                        Logger.LogError(String.Format("Unexpected message length {0}", response.Value.Data.Length));
                        SetNewState(SequenceStates.SEQUENCE_FINISHED_WITH_ERROR);
                        return;
                    }

                    bool found = false;
                    foreach (var database in productDataBaseList)
                    {
                        foreach (var product in database.Products)
                        {
                            if (product.ProduktId == response.Value.Data[1])
                            {
                                var numberOfProperties = BitConverter.ToUInt16(response.Value.Data, 2);

                                // Adds blank ProductProperty placeholders, one per reported
                                // property; this sequence does not fill in their keys or values.
                                for (ushort i = 0; i < numberOfProperties; i++)
                                {
                                    ProductProperty property = new ProductProperty();
                                    product.Properties.Add(property);
                                }
                                // Byte 4 of the reply is handed over as the product's state.
                                product.SetProductState(response.Value.Data[4]);
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            break;
                        }
                    }

                    // Rescans all products: the first one whose ProductStateSet is still false
                    // sends the loop back for another request; if none remain, the whole structure
                    // has been read and the sequence finishes.
                    found = true;
                    foreach (var database in productDataBaseList)
                    {
                        foreach (var product in database.Products)
                        {
                            if (product.ProductStateSet == false)
                            {
                                found = false;
                                SetNewState(SequenceStates.SEND_GET_PRODUCT_INFO);
                                break;
                            }
                        }
                        if (found == false)
                        {
                            break;
                        }
                    }

                    if (found == true)
                    {
                        SetNewState(SequenceStates.SEQUENCE_FINISHED);
                    }
                }
            }

        }
    }
}
