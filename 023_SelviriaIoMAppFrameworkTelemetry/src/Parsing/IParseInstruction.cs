/*
 * Describes how one signal is taken from a message: its message ID filter, multiplexer, start bit
 * and length, and a Parse method that turns a payload into a timestamped value.
 */
using Zenvabex.Can.Filters;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Parsing
{
    public interface IParseInstruction
    {
        public ITelemetryValue Parse(byte[] payload);
        public IFilterConfiguration MessageIdFilter { get; }
        public Multiplexer Multiplexer { get; }
        public byte StartBit { get; }
        public byte Length { get; }
        string Name { get; }
    }
}
