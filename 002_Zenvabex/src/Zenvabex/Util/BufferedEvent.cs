using System;

namespace Zenvabex.Util
{
    /// <summary>
    /// An event queued in the IExternalEventBufferService: the sender type picks the processing
    /// action, the additional info tells which event of that sender it is.
    /// </summary>
    public class BufferedEvent
    {
        public Type SenderType { get; set; }

        public object EventArgObject { get; set; }

        public string AdditionalEventInfo { get; set; }
    }
}
