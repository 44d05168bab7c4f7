/*
 * Adds the typed scaling terms, offset and factor, and the minimum and maximum bounds for a
 * struct-valued signal.
 */
namespace Selviria.IoM.AppFramework.Telemetry.Core.Parsing
{
    public interface IParseInstruction<T> : IParseInstruction where T : struct
    {
        public Numeric<T,T> Offset { get; }
        public T MinValue { get; }
        public T MaxValue { get; }
        public Numeric<T, T> Factor { get; }
    }
}
