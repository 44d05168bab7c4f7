using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    /// <summary>
    /// BasicDataTypes.Uds response.
    /// </summary>
    public interface IResponse
    {
        /// <summary>
        /// The destination address.
        /// </summary>
        byte DestinationAddress { get; }
        /// <summary>
        /// The J1939 PDU format.
        /// </summary>
        UDS_PGN PGN { get; }
        /// <summary>
        /// The UDS service ID.
        /// </summary>
        UDS_SERVICE_ID Service { get; }
        /// <summary>
        /// The source address.
        /// </summary>
        byte SourceAddress { get; }
    }
}
