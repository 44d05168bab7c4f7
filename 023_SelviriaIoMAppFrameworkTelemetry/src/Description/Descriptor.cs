using System;
using Selviria.IoM.AppFramework.Telemetry.Core.Parsing;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Description
{
    /// <summary>
    /// A signal described by its parse instruction and unit; it takes its name from the instruction.
    /// Descriptors are told apart by reference.
    /// </summary>
    internal sealed class Descriptor<T> : IDescriptor<T> where T : struct
    {
        public Descriptor(IParseInstruction<T> parseInstruction, SignalUnit unit)
        {
            ParseInstruction = parseInstruction;
            Unit = unit;
        }

        public IParseInstruction<T> ParseInstruction { get; }

        IParseInstruction IDescriptor.ParseInstruction => ParseInstruction;

        public SignalUnit Unit { get; }

        public Type ValueType => typeof(T);

        public string Name => ParseInstruction.Name;

        public override string ToString() => Name;
    }
}
