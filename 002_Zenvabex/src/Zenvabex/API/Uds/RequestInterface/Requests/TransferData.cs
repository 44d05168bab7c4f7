/*
 * Describes one transfer data request: a block sequence counter byte and the payload bytes for
 * that block.
 */
using System;
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    public class TransferData : RequestBase
    {
        public TransferData(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended, byte blockSequenceCounter, byte[] transferRequestParameterRecord) : base(
            srcAddress, destAddress, pgn, prio, p2Timeout, p2TimeoutExtended)
        {
            // A null payload throws, while an empty array is accepted.
            if (transferRequestParameterRecord == null)
            {
                throw new System.ArgumentNullException("transferRequestParameterRecord");
            }

            // The counter is stored as given; this class does not step it or wrap it.
            BlockSequenceCounter = blockSequenceCounter;
            TransferRequestParameterRecord = transferRequestParameterRecord;

            Service = UDS_SERVICE_ID.TRANSFER_DATA;
        }

        public byte BlockSequenceCounter { get; private set; }

        public byte[] TransferRequestParameterRecord { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
