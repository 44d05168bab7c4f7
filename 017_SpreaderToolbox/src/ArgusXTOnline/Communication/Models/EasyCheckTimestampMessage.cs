/*
 * Sends a timestamp as a debug message. It is stored and appended as a ulong under the
 * EasyCheckUTCTimestamp descriptor.
 */
using System;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Description.ValidityTables;
using SpreaderToolbox.ArgusXTOnline.Extensions;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Models
{
    public class EasyCheckTimestampMessage : BaseOutgoingMessage, IDebugMessage
    {
        public ulong EasyCheckUTCTimestamp { get; }

        /// <summary>
        /// Converts the DateTime with ToUnixTimestamp and chains to the ulong constructor, so both
        /// constructors store the same form. Callers that already have a Unix value use the other
        /// constructor directly.
        /// </summary>
        public EasyCheckTimestampMessage(DateTime timestamp) : this(timestamp.ToUnixTimestamp())
        {
        }

        public EasyCheckTimestampMessage(ulong easyCheckUTCTimestamp) : base()
        {
            EasyCheckUTCTimestamp = easyCheckUTCTimestamp;
        }

        protected override void Fill(MessagePayloadBuilder payload)
        {
            payload
                .AppendValueOrFallback(EasyCheckUTCTimestamp, SpreaderDescriptor.EasyCheckUTCTimestamp, FallbackValue.UsedIfNoValuePresent);
        }
    }
}
