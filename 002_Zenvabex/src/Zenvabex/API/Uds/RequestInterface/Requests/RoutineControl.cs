/*
 * Describes a routine control request: a sub-function byte, a 16-bit routine identifier and an
 * option record of raw bytes. Null is rejected, while an empty record is allowed.
 */
using System;
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    public class RoutineControl : RequestBase
    {
        public RoutineControl(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended, byte subFunction, ushort routineIdentifier, byte[] routineControlOptionRecord) : base(
            srcAddress, destAddress, pgn, prio, p2Timeout, p2TimeoutExtended)
        {
            // Only null is refused; a zero-length array passes, for a routine that takes no
            // options.
            if (routineControlOptionRecord == null)
            {
                throw new System.ArgumentNullException("routineControlOptionRecord");
            }

            SubFunction = subFunction;
            RoutineIdentifier = routineIdentifier;
            // The option record is stored by reference, not copied.
            RoutineControlOptionRecord = routineControlOptionRecord;

            Service = UDS_SERVICE_ID.ROUTINE_CONTROL;
        }

        public byte[] RoutineControlOptionRecord { get; private set; }

        public ushort RoutineIdentifier { get; private set; }

        public byte SubFunction { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
