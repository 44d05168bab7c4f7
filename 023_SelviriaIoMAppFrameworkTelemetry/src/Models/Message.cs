using System.Collections.Generic;
using Selviria.IoM.AppFramework.Telemetry.Core.Persistence.Models;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Models
{
    /// <summary>
    /// One delivery to the telemetry endpoint, posted as JSON.
    /// </summary>
    public sealed class Message
    {
        public MessageData Data { get; set; }
    }

    /// <summary>
    /// The signals a delivery carries, such as those of one cached chunk.
    /// </summary>
    public sealed class MessageData
    {
        public IList<SignalDto> Signals { get; set; }
    }
}
