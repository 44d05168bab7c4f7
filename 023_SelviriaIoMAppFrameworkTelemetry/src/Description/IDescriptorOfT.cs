/*
 * Gives a struct-typed view whose parse instruction exposes typed scaling and range.
 */
using Selviria.IoM.AppFramework.Telemetry.Core.Parsing;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Description
{
    public interface IDescriptor<T> : IDescriptor
        where T : struct
    {
        new IParseInstruction<T> ParseInstruction { get; }
    }
}
