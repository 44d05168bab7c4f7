/*
 * Describes one signal by name, unit and CLR value type, and links it to the instruction that
 * parses its raw payload.
 */
using Selviria.IoM.AppFramework.Telemetry.Core.Parsing;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Description
{
    public interface IDescriptor
    {
        SignalUnit Unit { get; }
        System.Type ValueType { get; }
        IParseInstruction ParseInstruction { get; }
        string Name { get; }
    }
}
