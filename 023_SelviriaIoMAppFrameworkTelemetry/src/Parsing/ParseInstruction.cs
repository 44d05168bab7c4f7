using Zenvabex.Can.Filters;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using System;
using System.Globalization;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Parsing;

/// <summary>
/// Represents an instruction that instructs the informative value encoded in CAN messages.
/// </summary>
/// <typeparam name="T">The return type.</typeparam>
public readonly struct ParseInstruction<T> : IParseInstruction<T>, IEquatable<ParseInstruction<T>> where T : struct, IComparable
{
  #region Constants
  private const byte BITS_IN_ULONG      = sizeof(ulong) * 8;
  private const int  DEFAULT_FACTOR     = 1;
  private const int  DEFAULT_FACTOR_BOOLEAN = 0;

  private static readonly Type[] UNSIGNED_TYPES =
  {
    typeof(bool),
    typeof(byte),
    typeof(ushort),
    typeof(uint),
    typeof(ulong),
  };
  #endregion

  #region Constructors
  /// <summary>
  /// Represent parse instruction.
  /// </summary>
  /// <param name="messageIdFilter">The filter for CAN messages.</param>
  /// <param name="multiplexer">The multiplexer for a multiplexer source.</param>
  /// <param name="startBit">The bit position within the message.</param>
  /// <param name="length">The length of of the signal.</param>
  /// <param name="offset">The offset to be applied on a parsed value.</param>
  /// <param name="minValue">The minimum value.</param>
  /// <param name="maxValue">The maximum value.</param>
  /// <param name="factor">The scale to be applied on a parsed value (1 when null).</param>
  /// <param name="name">The display name.</param>
  public ParseInstruction(IFilterConfiguration messageIdFilter, Multiplexer multiplexer, byte startBit, byte length, T offset, T minValue, T maxValue, T? factor, string name)
  {
    MessageIdFilter = messageIdFilter;
    Multiplexer     = multiplexer;
    StartBit        = startBit;
    Length          = length;
    Offset          = new Numeric<T, T>(offset);
    MinValue        = minValue;
    MaxValue        = maxValue;
    Factor          = new Numeric<T, T>(factor ?? DefaultFactor);
    Name            = name;
  }

  /// <summary>
  /// Represent parse instruction for the messages with exactly the (29 bit) identifier <paramref name="messageId"/>.
  /// </summary>
  public ParseInstruction(uint messageId, Multiplexer multiplexer, byte startBit, byte length, T offset, T minValue, T maxValue, T? factor, string name)
    : this(new ExtendedFilterConfiguration(messageId, ExtendedFilterConfiguration.MAX_VALUE), multiplexer, startBit, length, offset, minValue, maxValue, factor, name)
  {
  }
  #endregion
  #region Properties
  /// <inheritdoc />
  public IFilterConfiguration MessageIdFilter { get; }

  /// <inheritdoc />
  public Multiplexer Multiplexer { get; }

  /// <inheritdoc />
  public byte StartBit { get; }

  /// <inheritdoc />
  public byte Length { get; }

  /// <inheritdoc />
  public Numeric<T, T> Offset { get; }

  /// <inheritdoc />
  public T MinValue { get; }

  /// <inheritdoc />
  public T MaxValue { get; }

  /// <inheritdoc />
  public Numeric<T, T> Factor { get; }

  /// <inheritdoc />
  public string Name { get; }

  /// <inheritdoc />
  public Type Type => typeof(T);

  /// <summary>
  /// Retrieves the real readable value based on the provided <paramref name="payload"/>.
  /// </summary>
  /// <remarks>
  /// Based on source code of SNAP Automotive Coverter -> snp.cpp
  /// </remarks>
  public ITelemetryValue Parse(byte[] payload)
  {
    // Unsigned fields are zero-filled and signed fields are sign-extended. The factor and offset
    // are then applied to the raw number.
    T value = IsUnsignedType()
      ? ParseUnsigned(payload)
      : ParseSigned(payload);

    // The factor is applied before the offset, giving raw * factor + offset. For example, 100 *
    // 0.5 + -40 = 10.
    value *= Factor;
    value += Offset;

    // The timestamp is the time of parsing, not of reception on the bus.
    DateTimeOffset receivedAt = DateTimeOffset.Now;

    return new SignalValue<T>(value, receivedAt);
  }

  private T ParseUnsigned(byte[] payload)
  {
    // This reads the first eight bytes in host byte order and throws on a shorter payload.
    ulong value = BitConverter.ToUInt64(payload);

    // The left shift drops bits above the field and the right shift drops bits below it. For
    // StartBit 4 and Length 8, the shifts are 52 and 56, which keeps bits 4..11. Shift counts are
    // taken mod 64, so Length must be 1..64 and StartBit + Length at most 64.
    value <<= BITS_IN_ULONG - (StartBit + Length);
    // A right shift on ulong fills with zeros.
    value >>= BITS_IN_ULONG - Length;

    // Enum.ToObject accepts values that are not defined members. ChangeType throws
    // OverflowException if the value does not fit T.
    return Type.IsEnum
      ? (T)Enum.ToObject(typeof(T), value)
      : (T)Convert.ChangeType(value, Type, CultureInfo.InvariantCulture);
  }

  private T ParseSigned(byte[] payload)
  {
    // Note - This has to be signed, because the C standard does not guarantee
    //        that the compiler will perform an arithmetic right shift on
    //        signed values.
    long value = BitConverter.ToInt64(payload);

    value <<= BITS_IN_ULONG - (StartBit + Length);
    // A right shift on long copies the field's top bit. For example, four bits 1111 give -1.
    value >>= BITS_IN_ULONG - Length;

    return Type.IsEnum
      ? (T)Enum.ToObject(typeof(T), value)
      : (T)Convert.ChangeType(value, Type, CultureInfo.InvariantCulture);
  }

  /// <inheritdoc />
  public override string ToString()
  {
    return $"{Name}, Multiplexer {Multiplexer} [@{StartBit}, {Length}, x{Factor}] in message with {MessageIdFilter}";
  }

  bool IsUnsignedType()
  {
    // Enums are classified by their underlying type.
    Type type = Type.IsEnum
      ? Type.GetEnumUnderlyingType()
      : Type;
    // bool is listed here, so boolean fields are always zero-filled.
    if (Array.IndexOf(UNSIGNED_TYPES, type) >= 0)
    {
      return true;
    }

    // A signed type whose MinValue is at least zero is parsed as unsigned. For example, eight bits
    // 0xFF in an int field give 255, not -1.
    T zero = (T)Convert.ChangeType(value: 0, type, CultureInfo.InvariantCulture);

    return MinValue.CompareTo(zero) >= 0;
  }

  static T DefaultFactor =>
    typeof(T).IsEnum
      ? (T)Enum.ToObject(typeof(T), 0)
      : (T)Convert.ChangeType(DEFAULT_FACTOR, typeof(T), CultureInfo.InvariantCulture);

  /// <inheritdoc />
  public bool Equals(ParseInstruction<T> other)
  {
    return MessageIdFilter.Equals(other.MessageIdFilter)
           && Multiplexer.Equals(other.Multiplexer)
           && StartBit == other.StartBit
           && Length   == other.Length
           && Offset.Equals(other.Offset)
           && MinValue.Equals(other.MinValue)
           && MaxValue.Equals(other.MaxValue)
           && Factor.Equals(other.Factor)
           && Name == other.Name;
  }

  /// <inheritdoc />
  public override bool Equals(object? obj)
  {
    return obj is ParseInstruction<T> instruction && Equals(instruction);
  }

  /// <inheritdoc />
  public override int GetHashCode()
  {
    var hashCode = new HashCode();
    hashCode.Add(MessageIdFilter);
    hashCode.Add(Multiplexer);
    hashCode.Add(StartBit);
    hashCode.Add(Length);
    hashCode.Add(Offset);
    hashCode.Add(MinValue);
    hashCode.Add(MaxValue);
    hashCode.Add(Factor);
    hashCode.Add(Name);
    return hashCode.ToHashCode();
  }

  /// <inheritdoc />
  public static bool operator ==(ParseInstruction<T> left, ParseInstruction<T> right) => left.Equals(right);

  /// <inheritdoc />
  public static bool operator !=(ParseInstruction<T> left, ParseInstruction<T> right) => !left.Equals(right);

  #endregion
}
