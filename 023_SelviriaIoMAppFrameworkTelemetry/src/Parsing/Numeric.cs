/*
 * Wraps one TInner value and applies it to TOuter values through arithmetic operators, using
 * dynamic dispatch because generic struct parameters have no operators of their own. Each operator
 * passes the TOuter value and the wrapper to Calculate, which runs the operation at runtime and
 * converts the result back to TOuter. Equality and the comparison operators look only at
 * InnerValue.
 */
using System;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Parsing;

/// <summary>
/// Represents a numeric value, that can be multiplied, added to other numeric types.
/// </summary>
/// <typeparam name="TInner">Specifies an arbitrary numeric type.</typeparam>
/// <typeparam name="TOuter">Specifies an arbitrary numeric type.</typeparam>
public readonly struct Numeric<TInner, TOuter> : IEquatable<Numeric<TInner, TOuter>> where TInner : struct
                                                                                      where TOuter : struct
{
  #region Constructors

  /// <summary>
  /// Create new <see cref="Numeric{TInner,TOuter}"/> instance using the provided <paramref name="factor"/>.
  /// </summary>
  public Numeric(TInner factor)
  {
    InnerValue = factor;
  }

  #endregion
  #region Properties

  /// <summary>
  /// This is the only stored state; all arithmetic, equality and formatting read it.
  /// </summary>
  public TInner InnerValue { get; }

  #endregion
  #region Methods

  public static TOuter operator *(TOuter left, Numeric<TInner, TOuter> right)
  {
    // The dynamic cast picks the operator at runtime: a TOuter double 3.0 times an InnerValue of
    // 0.5 gives 1.5.
    return Calculate(left, right, static (a, b) => (dynamic?)a * b.InnerValue);
  }

  public static TOuter operator *(Numeric<TInner, TOuter> left, TOuter right)
  {
    // Delegates to the TOuter-first overload, so the two operand orders give the same product.
    return right * left;
  }

  public static TOuter operator /(TOuter left, Numeric<TInner, TOuter> right)
  {
    return Calculate(left, right, static (a, b) => (dynamic?)a / b.InnerValue);
  }

  public static TOuter operator +(TOuter left, Numeric<TInner, TOuter> right)
  {
    return Calculate(left, right, static (a, b) => (dynamic?)a + b.InnerValue);
  }

  public static TOuter operator +(Numeric<TInner, TOuter> left, TOuter right)
  {
    return right + left;
  }

  public static TOuter operator -(TOuter left, Numeric<TInner, TOuter> right)
  {
    return Calculate(left, right, static (a, b) => (dynamic?)a - b.InnerValue);
  }

  public static TOuter operator -(Numeric<TInner, TOuter> left, TOuter right)
  {
    // The operands arrive swapped, so the lambda subtracts a (the TOuter) from InnerValue:
    // InnerValue 10 minus 3 gives 7, not -7.
    return Calculate(right, left, static (a, b) => b.InnerValue - (dynamic?)a);
  }

  static TOuter Calculate(TOuter left, Numeric<TInner, TOuter> right, Func<object?, Numeric<TInner, TOuter>, object?> operation)
  {
    // bool and enum values skip the operation and return unchanged. Other results, such as an int
    // from promoted byte operands, are converted back to TOuter.
    return left switch
    {
      bool or Enum => left,
      _            => (TOuter)(dynamic?)operation(left, right)
    };
  }

  /// <inheritdoc />
  public override string ToString()
  {
    Type inner = typeof(TInner);
    Type outer = typeof(TOuter);

    // A Numeric<int,int> holding 5 prints "Int32 5", and a Numeric<int,long> holding 5 prints
    // "Int32-Int64 5".
    return inner == outer ? $"{inner.Name} {InnerValue}" : $"{inner.Name}-{outer.Name} {InnerValue}";
  }

  public override bool Equals(object? obj)
  {
    if (obj is not Numeric<TInner, TOuter> instance)
    {
      return false;
    }

    return Equals(instance);
  }

  public override int GetHashCode()
  {
    // Within one closed generic type, both type arguments are always the same, so values that are
    // equal by InnerValue still hash alike.
    return HashCode.Combine(typeof(TInner), typeof(TOuter), InnerValue);
  }

  public static bool operator ==(Numeric<TInner, TOuter> left, Numeric<TInner, TOuter> right)
  {
    return left.Equals(right);
  }

  public static bool operator !=(Numeric<TInner, TOuter> left, Numeric<TInner, TOuter> right)
  {
    return !(left == right);
  }

  #endregion

  public bool Equals(Numeric<TInner, TOuter> other)
  {
    return InnerValue.Equals(other.InnerValue);
  }
}
