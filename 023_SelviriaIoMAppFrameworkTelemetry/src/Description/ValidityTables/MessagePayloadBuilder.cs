using System;
using System.Globalization;
using Selviria.IoM.AppFramework.Telemetry.Core.Parsing;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Description.ValidityTables
{
    /// <summary>
    /// Builds the 8-byte payload of one outgoing message, the reverse of ParseInstruction.Parse:
    /// the multiplexer goes to byte 0 and each value, less offset and divided by factor, to its
    /// descriptor's bits. A value outside the descriptor's range is replaced by the fallback.
    /// </summary>
    public sealed class MessagePayloadBuilder
    {
        private const byte BITS_IN_ULONG = sizeof(ulong) * 8;

        private readonly uint identifier;

        /// <summary>
        /// Bits no field is written to stay set, which J1939 reads as "not available".
        /// </summary>
        private ulong payload = ulong.MaxValue;

        public MessagePayloadBuilder(uint identifier)
        {
            this.identifier = identifier;
        }

        public MessagePayloadBuilder AppendValueOrFallback<T>(T value, IDescriptor<T> descriptor, FallbackValue fallback) where T : struct, IComparable
        {
            var instruction = descriptor.ParseInstruction;
            if (IsInRange(value, instruction))
            {
                return Append(descriptor, Encode(value, instruction));
            }

            return fallback switch
            {
                FallbackValue.MIN => Append(descriptor, Encode(instruction.MinValue, instruction)),
                FallbackValue.MAX => Append(descriptor, Encode(instruction.MaxValue, instruction)),
                _ => Append(descriptor, ulong.MaxValue),
            };
        }

        public MessagePayloadBuilder AppendValueOrFallback<T>(T value, IDescriptor<T> descriptor, T fallback) where T : struct, IComparable
        {
            var instruction = descriptor.ParseInstruction;
            return Append(descriptor, Encode(IsInRange(value, instruction) ? value : fallback, instruction));
        }

        public static explicit operator byte[](MessagePayloadBuilder builder) => BitConverter.GetBytes(builder.payload);

        private static bool IsInRange<T>(T value, IParseInstruction<T> instruction) where T : struct, IComparable
        {
            // NaN compares below every number, so it is out of range as well.
            return value.CompareTo(instruction.MinValue) >= 0 && value.CompareTo(instruction.MaxValue) <= 0;
        }

        private static ulong Encode<T>(T value, IParseInstruction<T> instruction) where T : struct
        {
            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            // Parse applies no factor or offset to bool and enum fields, so none is removed here.
            if (!(value is bool || value is Enum))
            {
                number = Math.Round((number - Convert.ToDouble(instruction.Offset.InnerValue, CultureInfo.InvariantCulture)) / Convert.ToDouble(instruction.Factor.InnerValue, CultureInfo.InvariantCulture));
            }

            // A negative number keeps its two's complement bits, which Parse sign-extends back.
            return unchecked((ulong)(long)number);
        }

        private MessagePayloadBuilder Append(IDescriptor descriptor, ulong raw)
        {
            var instruction = descriptor.ParseInstruction;
            if (!instruction.MessageIdFilter.Matches(identifier))
            {
                throw new ArgumentException($"{descriptor.Name} is not carried by message {identifier:X8}", nameof(descriptor));
            }

            ulong field = (ulong.MaxValue >> (BITS_IN_ULONG - instruction.Length)) << instruction.StartBit;
            payload = (payload & ~field) | ((raw << instruction.StartBit) & field);
            payload = (payload & ~0xFFUL) | instruction.Multiplexer.Value;
            return this;
        }
    }
}
