/*
 * Receive side of a multi-part message, which takes in a first frame and then consecutive frames.
 */
using Zenvabex.API.J1939;
using System;

namespace Zenvabex.ISO15765overJ1939
{
    public interface IMultiPartMessageToReceive : IMultiPartMessageBase, IDisposable
    {
        /// <summary>
        /// Gets the last complete data length.
        /// </summary>
        ushort Length { get; }

        /// <summary>
        /// The out result is DataComplete once all the data is in, and DataAdded while more frames
        /// are still needed.
        /// </summary>
        J1939Message ConsecutiveFrameReceived(J1939Message msg, out ConsecutiveResult result);

        J1939Message FirstFrameReceived(J1939Message msg);
    }
}
