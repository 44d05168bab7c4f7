/*
 * Describes a download request. It holds the address-and-length format byte, the data format byte,
 * and the memory address and size as raw byte arrays, so the caller decides their width.
 */
using System;
using Zenvabex.ISO15765overJ1939;


namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    public class RequestDownload : RequestBase
    {
        public RequestDownload(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended, byte addressAndLengthFormatIdentifier, byte dataFormatIdentifier, byte[] memoryAddress, byte[] memorySize) : base(
            srcAddress, destAddress, pgn, prio, p2Timeout, p2TimeoutExtended)
        {
            // Both arrays are checked for null before any field is set, so a failed call never
            // leaves a half-built object in use.
            if (memoryAddress == null)
            {
                throw new System.ArgumentNullException("memoryAddress");
            }

            if (memorySize == null)
            {
                throw new System.ArgumentNullException("memorySize");
            }

            AddressAndLengthFormatIdentifier = addressAndLengthFormatIdentifier;
            DataFormatIdentifier = dataFormatIdentifier;

            // The arrays are kept by reference, not copied, so a caller's later changes to them
            // show through in this request.
            MemoryAddress = memoryAddress;
            MemorySize = memorySize;

            Service = UDS_SERVICE_ID.REQUEST_DOWNLOAD;
        }

        public byte AddressAndLengthFormatIdentifier { get; private set; }
        public byte DataFormatIdentifier { get; private set; }
        public byte[] MemoryAddress { get; private set; }
        public byte[] MemorySize { get; private set; }
        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
