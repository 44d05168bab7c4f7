/*
 * Holds an immutable width and angle pair that is tagged at compile time with a unit type, and
 * supports componentwise arithmetic and exact value equality. Vectors with different TUnit are
 * different types, so they cannot be mixed in one operation. The unit holds no data in the vector
 * and is only used for its Name in ToString.
 */
using System;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    public readonly struct MonitoringVector<TUnit> : IEquatable<MonitoringVector<TUnit>>
        where TUnit : IMonitoringUnit, new()
    {
        public static readonly MonitoringVector<TUnit> ZERO = new MonitoringVector<TUnit>(0, 0);

        public double Width { get; }
        public double Angle { get; }
        /// <summary>
        /// A new TUnit is built on every access, which is why the new() constraint is needed.
        /// </summary>
        public TUnit Unit => new TUnit();

        public MonitoringVector(in double width, in double angle)
        {
            this.Width = width;
            this.Angle = angle;
        }

        public void Deconstruct(out double width, out double angle)
        {
            width = this.Width;
            angle = this.Angle;
        }

        public override string ToString() => $"{this.Angle}° @{this.Width} {this.Unit.Name}";

        #region Operations
        /// <summary>
        /// Width and angle are added independently and the angle is not wrapped, so 350 plus 20
        /// gives 370.
        /// </summary>
        public static MonitoringVector<TUnit> operator +(MonitoringVector<TUnit> a, MonitoringVector<TUnit> b)
        {
            var width = a.Width + b.Width;
            var angle = a.Angle + b.Angle;

            return new MonitoringVector<TUnit>(width, angle);
        }

        public static MonitoringVector<TUnit> operator -(MonitoringVector<TUnit> a, MonitoringVector<TUnit> b)
        {
            var width = a.Width - b.Width;
            var angle = a.Angle - b.Angle;

            return new MonitoringVector<TUnit>(width, angle);
        }

        public static MonitoringVector<TUnit> operator *(MonitoringVector<TUnit> vector, float scale)
        {
            var width = vector.Width * scale;
            var angle = vector.Angle * scale;

            return new MonitoringVector<TUnit>(width, angle);
        }

        /// <summary>
        /// The float scale is widened to double, so a zero scale gives infinity or NaN rather than
        /// throwing.
        /// </summary>
        public static MonitoringVector<TUnit> operator /(MonitoringVector<TUnit> vector, float scale)
        {
            var width = vector.Width / scale;
            var angle = vector.Angle / scale;

            return new MonitoringVector<TUnit>(width, angle);
        }

        #endregion

        #region Comparison operators

        /// <summary>
        /// double.Equals treats NaN as equal to NaN. GetHashCode combines the same two fields, so
        /// equal vectors hash alike.
        /// </summary>
        public bool Equals(MonitoringVector<TUnit> other) => Width.Equals(other.Width) && Angle.Equals(other.Angle);

        public override bool Equals(object obj) => obj is MonitoringVector<TUnit> other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(this.Width, this.Angle);

        public static bool operator ==(MonitoringVector<TUnit> left, MonitoringVector<TUnit> right) => left.Equals(right);

        public static bool operator !=(MonitoringVector<TUnit> left, MonitoringVector<TUnit> right) => !left.Equals(right);
        #endregion
    }
}
