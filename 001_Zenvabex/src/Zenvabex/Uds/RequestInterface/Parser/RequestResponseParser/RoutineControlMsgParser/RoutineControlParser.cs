/*
 * Serializes routine control requests and turns their responses into a list of status texts. The
 * constructor fills a table keyed by 16-bit routine identifier, each entry mapping status byte
 * values to messages. ParseData reads the identifier from response bytes 1 and 2 and looks up
 * every later byte in that routine's table. SerializeRequest builds the payload from sub-function,
 * identifier and option record, and passes the service byte and addressing separately to
 * UdsRequestInformation.
 */
using Zenvabex.API.Uds.RequestInterface.Requests;
using Zenvabex.API.Uds.RequestInterface.Responses;
using Zenvabex.API.Uds.Transport;
using Zenvabex.Exceptions;
using Zenvabex.ISO15765overJ1939;
using Zenvabex.Properties;
using System;
using System.Collections.Generic;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.RoutineControlMsgParser
{
    public class RoutineControlParser : IUdsRequestResponseParser
    {
        /// <summary>
        /// Set only in the constructor. An identifier missing here makes ParseData reject the
        /// response, while a present but empty table accepts it with generic texts.
        /// </summary>
        private Dictionary<ushort, Dictionary<byte, string>> logTextMapping;

        /// <summary>
        /// Parses a message to an instance of <see cref="IResponse"/>.
        /// </summary>
        /// <typeparam name="T">IResponse type.</typeparam>
        /// <param name="response">Response object.</param>
        /// <returns>Instance of IResponse.</returns>
        public T ParseData<T>(UdsRequestResponse response) where T : IResponse
        {
            if (response == null)
            {
                throw new ArgumentNullException(nameof(response));
            }

            // Only RoutineControlResponse is produced; any other T ends in the ArgumentException
            // at the end.
            if (typeof(T) == typeof(RoutineControlResponse))
            {
                List<RoutineStatus> statusList = new List<RoutineStatus>();

                if (response.ReceivedData != null && response.ReceivedData.Count > 0)
                {
                    // A non-empty payload must hold the byte at index 0 and the two identifier
                    // bytes. One or two bytes fail here, while null or empty data takes the
                    // ZenvabexParseException branch below.
                    if (response.ReceivedData.Count < 3)
                    {
                        throw new ArgumentException("Message data too short or unknown message!");
                    }

                    // Bytes 1 and 2 form the identifier high byte first, so FF 01 gives key
                    // 0xFF01.
                    var mappingKey = (ushort)((response.ReceivedData[1] << 8) | response.ReceivedData[2]);

                    if (logTextMapping.ContainsKey(mappingKey))
                    {

                        // Every byte after the identifier becomes its own status. A payload 01 FF
                        // 01 00 yields one status, "Success", and a payload of exactly three bytes
                        // yields an empty list.
                        for (int i = 3; i < response.ReceivedData.Count; i++)
                        {
                            string text;
                            if (!logTextMapping[mappingKey].TryGetValue(response.ReceivedData[i], out text))
                            {
                                // A value absent from the table, such as 0x05 for routine 0xFF01,
                                // still produces a status whose text names the hex value, so
                                // status bytes never make parsing fail.
                                text = "Routine status value (0x" +
                                    response.ReceivedData[i].ToString("X2") + ") unknown.";
                            }

                            statusList.Add(new RoutineStatus(text, response.ReceivedData[i]));
                        }
                    }
                    else
                    {
                        throw new NotSupportedException("Unknown control routine found!");
                    }
                }
                else
                {
                    throw new ZenvabexParseException(Resource.ErrorEmptyMessage, nameof(Resource.ErrorEmptyMessage));
                }


                var obj = new RoutineControlResponse(response.UdsResponseAddressInformation.AddressInformation.Src,
                    response.UdsResponseAddressInformation.AddressInformation.Dest,
                    (UDS_PGN)response.UdsResponseAddressInformation.AddressInformation.Pgn,
                    statusList);
                // The dynamic cast lets the concrete response be returned as T; it holds here
                // because T was checked to be RoutineControlResponse.
                return (dynamic)obj;
            }

            throw new ArgumentException("Data is not a routine control response message.");
        }

        /// <summary>
        /// See <see cref="ParseData{T}(UdsRequestResponse)"/>.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public IResponse ParseData(UdsRequestResponse response)
        {
            return ParseData<RoutineControlResponse>(response);
        }

        public UdsRequestInformation SerializeRequest(IRequest request)
        {
            if (request is RoutineControl routineControl)
            {
                // Bytes 1 and 0 of the little-endian conversion are written in that order, sending
                // the identifier high byte first. For 0xFF01, d starts 01 FF and the payload is
                // sub-function, FF, 01, then the option record.
                byte[] d = BitConverter.GetBytes(routineControl.RoutineIdentifier);

                var values = new List<byte>();
                values.Add(routineControl.SubFunction);
                values.Add(d[1]);
                values.Add(d[0]);
                values.AddRange(routineControl.RoutineControlOptionRecord);

                // The payload leaves out the service identifier, which is passed separately as a
                // byte.
                return new UdsRequestInformation(request.SourceAddress, request.DestinationAddress, request.Prio, (byte)request.Service, values.ToArray(), request.PGN, request.P2Timeout, request.P2TimeoutExtended);
            }

            // Any request that is not a RoutineControl cannot be serialized here.
            throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, request.Service), nameof(Resource.ErrorParsingFails), new List<object> { request.Service });
        }


        public RoutineControlParser()
        {
            // Keys must match identifiers decoded high byte first from responses. Values are per
            // routine, so the same byte means different things per table: 0x02 is "Block CRC
            // invalid." for 0x0202 but a compatibility failure for 0xFF01.
            logTextMapping = new Dictionary<ushort, Dictionary<byte, string>>()
            {
                {
                    0x0202, new Dictionary<byte, string>()
                    {
                        { 0x02, "Block CRC invalid." },
                        { 0x04, "Header CRC invalid." },
                        { 0x01, "The specified address is not available in the ECU." },
                        { 0x03, "Specified size is wrong." },
                        { 0x00, "Success" },
                    }
                },
                {
                    0xFF01, new Dictionary<byte, string>()
                    {
                        { 0x01, "Failed." },
                        { 0x04, "One or more blocks are not programmed or are programmed incorrectly." },
                        { 0x02, "Software and hardware are not compatible." },
                        { 0x03, "Wrong software or software combination." },
                        { 0x00, "Success" },
                    }
                },
                {
                    0x0203, new Dictionary<byte, string>()
                    {
                        { 0x06, "Control active." },
                        { 0x03, "Gearbox drive speed is not zero." },
                        { 0x04, "Gearbox output speed is not zero." },
                        { 0x09, "Ignition is not switched on (clamp 15 off)." },
                        { 0x07, "Ignition off-on required." },
                        { 0x02, "Immobilizer is not unlocked." },
                        { 0x01, "The motor speed is not zero." },
                        { 0x08, "No programming voltage." },
                        { 0x0A, "On-board power supply voltage too low." },
                        { 0x0B, "Temperature too high." },
                        { 0x0C, "Temperature too low." },
                        { 0x05, "Vehicle speed is not zero." },
                    }
                },
                {
                    0xFF00, new Dictionary<byte, string>()
                    {
                        { 0x02, "Address range does not exist or specified incorrectly." },
                        { 0x80, "Memory area successfully erased, but subsequent check of the ROM memory failed." },
                        { 0xFF, "The specified memory block does not exist." },
                        { 0x01, "Memory table from flash driver incorrect." },
                        { 0x00, "Success" },
                    }
                },
                {
                    0x0400, new Dictionary<byte, string>()
                }
            };
        }
    }
}
