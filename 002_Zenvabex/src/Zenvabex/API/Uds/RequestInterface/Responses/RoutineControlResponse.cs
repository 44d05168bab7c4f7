/*
 * Result of a routine control request. It carries a list of RoutineStatus entries, each pairing a
 * text line with a status byte.
 */
using System.Collections.Generic;
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    public class RoutineControlResponse : ResponseBase
    {
        public RoutineControlResponse(byte srcAddress, byte destAddress, UDS_PGN pgn, List<RoutineStatus> routineStatusList) : base(srcAddress, destAddress, pgn)
        {
            if (routineStatusList == null)
            {
                throw new System.ArgumentNullException("routineStatusList");
            }

            // The list is kept by reference, and null is refused.
            RoutineStatusList = routineStatusList;
            Service = UDS_SERVICE_ID.ROUTINE_CONTROL_RESPONSE;
        }

        public List<RoutineStatus> RoutineStatusList { get; private set; }
        public override UDS_SERVICE_ID Service { get; protected set; }
    }

    /// <summary>
    /// One status entry. Neither the text nor the byte is checked, so LogText may be null.
    /// </summary>
    public class RoutineStatus
    {
        public RoutineStatus(string logText, byte status)
        {
            LogText = logText;
            Status = status;
        }
        public string LogText { get; private set; }
        public byte Status { get; private set; }
    }
}
