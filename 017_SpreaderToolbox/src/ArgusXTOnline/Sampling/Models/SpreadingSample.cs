/*
 * Holds one immutable snapshot of spreader readings, the raw values used for spread calculation,
 * exposed through IRawSpreaderValues. The constructor copies each argument into a get-only
 * property, so nothing can change a sample after it is built. The left/right pairs are also
 * offered as combined SidedValue properties that are rebuilt from those fields on every read.
 * Equality and hashing cover all 23 stored values, including receivedAt, so two samples with
 * identical readings but different receive times are unequal.
 */
using System;
using SpreaderToolbox.ArgusXTOnline.Common.Data;
using Selviria.SelmeRo.SpreadTestCalculation.Public;

namespace SpreaderToolbox.ArgusXTOnline.Sampling.Models
{
    /// <summary>
    /// Encapsulation for a spreading sample measurement. This is the raw data used for calculation.
    /// </summary>
    public struct SpreadingSample : IRawSpreaderValues
    {
        /// <summary>
        /// Stores every argument exactly as given, with no range checks, scaling or unit
        /// conversion. A default(SpreadingSample) built without this constructor has every number
        /// at zero, every flag false and receivedAt at its default value.
        /// </summary>
        public SpreadingSample(
            float machineSpeed,
            float windSpeed,
            ushort windDirection,
            ushort spreaderDiscSpeedLeft,
            ushort spreaderDiscSpeedRight,
            byte shutterPositionLeft,
            byte shutterPositionRight,
            float workingWidth,
            Discs spreadingDisc,
            ushort spreadDiscNominalSpeed,
            sbyte deliverySystemPositionLeft,
            sbyte deliverySystemPositionRight,
            float throwingAngle50CorrectedLeft,
            float throwingAngle50CorrectedRight,
            float throwDistance50Left,
            float throwDistance50Right,
            bool argusXTAutoControlLeft,
            bool argusXTAutoControlRight,
            bool argusXTAutoOpt,
            bool windControlAutoOpt,
            short argusXTOffsetThrowDir,
            short argusXTOffsetDiscSpeed,
            DateTimeOffset receivedAt)
        {
            // The "this." prefix is required because the parameters share the property names.
            // Without it, each line would assign the parameter to itself and leave the property at
            // its default.
            this.machineSpeed = machineSpeed;
            this.windSpeed = windSpeed;
            this.windDirection = windDirection;
            this.spreaderDiscSpeedLeft = spreaderDiscSpeedLeft;
            this.spreaderDiscSpeedRight = spreaderDiscSpeedRight;
            this.shutterPositionLeft = shutterPositionLeft;
            this.shutterPositionRight = shutterPositionRight;
            this.workingWidth = workingWidth;
            this.spreadingDisc = spreadingDisc;
            this.spreadDiscNominalSpeed = spreadDiscNominalSpeed;
            this.deliverySystemPositionLeft = deliverySystemPositionLeft;
            this.deliverySystemPositionRight = deliverySystemPositionRight;
            this.throwingAngle50CorrectedLeft = throwingAngle50CorrectedLeft;
            this.throwingAngle50CorrectedRight = throwingAngle50CorrectedRight;
            this.throwDistance50Left = throwDistance50Left;
            this.throwDistance50Right = throwDistance50Right;
            this.argusXTAutoControlLeft = argusXTAutoControlLeft;
            this.argusXTAutoControlRight = argusXTAutoControlRight;
            this.argusXTAutoOpt = argusXTAutoOpt;
            this.windControlAutoOpt = windControlAutoOpt;
            this.argusXTOffsetThrowDir = argusXTOffsetThrowDir;
            this.argusXTOffsetDiscSpeed = argusXTOffsetDiscSpeed;
            this.receivedAt = receivedAt;
        }


        #region implementation of IRawSpreaderValues

        /// <summary>
        /// The get-only auto-properties can only be assigned in the constructor, which is what
        /// keeps a sample immutable.
        /// </summary>
        public float machineSpeed { get; }

        public float windSpeed { get; }

        /// <summary>
        /// Stored unchecked, so a reading of 360 or above is kept as it arrives.
        /// </summary>
        public ushort windDirection { get; } // [°]

        public ushort spreaderDiscSpeedLeft { get; } // [min^(-1)]
        public ushort spreaderDiscSpeedRight { get; } // [min^(-1)]

        /// <summary>
        /// Stored as raw bytes in the range 0 to 255, with no conversion into a percentage or other
        /// unit here.
        /// </summary>
        public byte shutterPositionLeft { get; }
        public byte shutterPositionRight { get; }

        public float workingWidth { get; } // [m]

        public Discs spreadingDisc { get; }

        public ushort spreadDiscNominalSpeed { get; } // [min^(-1)]

        /// <summary>
        /// Signed byte, so these positions can be negative, in the range -128 to 127.
        /// </summary>
        public sbyte deliverySystemPositionLeft { get; }
        public sbyte deliverySystemPositionRight { get; }

        public float throwingAngle50CorrectedLeft { get; }
        public float throwingAngle50CorrectedRight { get; }

        public float throwDistance50Left { get; }
        public float throwDistance50Right { get; }

        public bool argusXTAutoControlLeft { get; }
        public bool argusXTAutoControlRight { get; }

        public bool argusXTAutoOpt { get; }

        public bool windControlAutoOpt { get; }

        public short argusXTOffsetThrowDir { get; }

        public short argusXTOffsetDiscSpeed { get; }

        /// <summary>
        /// This is part of Equals and GetHashCode, so re-receiving identical readings still yields
        /// a distinct sample.
        /// </summary>
        public DateTimeOffset receivedAt { get; }

        /// <summary>
        /// Each read constructs a new SidedValue from the left field and then the right field. The
        /// pair always mirrors the stored fields and is never cached.
        /// </summary>
        public SidedValue<ushort> SpreaderDiscSpeed => new SidedValue<ushort>(spreaderDiscSpeedLeft, spreaderDiscSpeedRight);
        public SidedValue<byte> ShutterPosition => new SidedValue<byte>(shutterPositionLeft, shutterPositionRight);
        public SidedValue<sbyte> DeliverySystemPosition => new SidedValue<sbyte>(deliverySystemPositionLeft, deliverySystemPositionRight);
        public SidedValue<float> ThrowingAngle50Corrected => new SidedValue<float>(throwingAngle50CorrectedLeft, throwingAngle50CorrectedRight);
        public SidedValue<float> ThrowDistance50 => new SidedValue<float>(throwDistance50Left, throwDistance50Right);
        public SidedValue<bool> ArgusXTAutoControl => new SidedValue<bool>(argusXTAutoControlLeft, argusXTAutoControlRight);

        /// <summary>
        /// Prints each sided pair as left/right, for example discSpeed=540/545. It leaves out
        /// windSpeed, windDirection, workingWidth, argusXTAutoOpt, windControlAutoOpt and
        /// receivedAt, so two unequal samples can print identically. Numbers go through string
        /// concatenation, which formats with the current culture, so 12.5 may print as "12,5".
        /// </summary>
        public override string ToString()
        {
            return "machineSpeed=" + machineSpeed + " "
                + "discSpeed=" + spreaderDiscSpeedLeft + "/" + spreaderDiscSpeedRight + " "
                + "discNominalSpeed=" + spreadDiscNominalSpeed + " "
                + "shutterPosition=" + shutterPositionLeft + "/" + shutterPositionRight + " "
                + "disc=" + spreadingDisc + " "
                + "deliverySystemPosition=" + deliverySystemPositionLeft + "/" + deliverySystemPositionRight + " "
                + "throwAngle50=" + throwingAngle50CorrectedLeft + "/" + throwingAngle50CorrectedRight + " "
                + "throwDistance50=" + throwDistance50Left + "/" + throwDistance50Right + " "
                + "argusXTAutoControl=" + argusXTAutoControlLeft + "/" + argusXTAutoControlRight + " "
                + "argusXTOffsetThrowDir=" + argusXTOffsetThrowDir + " "
                + "argusXTOffsetDiscSpeed=" + argusXTOffsetDiscSpeed;
        }

        #endregion
        #region implementation of IEquatable<T>

        /// <summary>
        /// Compares the same 23 values that GetHashCode adds and stops at the first mismatch. It
        /// uses float.Equals rather than ==, so two samples whose float fields are NaN still
        /// compare equal, which keeps equality reflexive for use as dictionary keys.
        /// </summary>
        public bool Equals(SpreadingSample other)
        {
            return
                machineSpeed.Equals(other.machineSpeed)
                && windSpeed.Equals(other.windSpeed)
                && windDirection.Equals(other.windDirection)
                && spreaderDiscSpeedLeft.Equals(other.spreaderDiscSpeedLeft)
                && spreaderDiscSpeedRight.Equals(other.spreaderDiscSpeedRight)
                && shutterPositionLeft.Equals(other.shutterPositionLeft)
                && shutterPositionRight.Equals(other.shutterPositionRight)
                && workingWidth.Equals(other.workingWidth)
                && spreadingDisc.Equals(other.spreadingDisc)
                && spreadDiscNominalSpeed.Equals(other.spreadDiscNominalSpeed)
                && deliverySystemPositionLeft.Equals(other.deliverySystemPositionLeft)
                && deliverySystemPositionRight.Equals(other.deliverySystemPositionRight)
                && throwingAngle50CorrectedLeft.Equals(other.throwingAngle50CorrectedLeft)
                && throwingAngle50CorrectedRight.Equals(other.throwingAngle50CorrectedRight)
                && throwDistance50Left.Equals(other.throwDistance50Left)
                && throwDistance50Right.Equals(other.throwDistance50Right)
                && argusXTAutoControlLeft.Equals(other.argusXTAutoControlLeft)
                && argusXTAutoControlRight.Equals(other.argusXTAutoControlRight)
                && argusXTAutoOpt.Equals(other.argusXTAutoOpt)
                && windControlAutoOpt.Equals(other.windControlAutoOpt)
                && argusXTOffsetThrowDir.Equals(other.argusXTOffsetThrowDir)
                && argusXTOffsetDiscSpeed.Equals(other.argusXTOffsetDiscSpeed)
                && receivedAt.Equals(other.receivedAt);
        }

        #endregion
        #region optional implementation of IEquatable<object>

        /// <summary>
        /// A null argument or any other type returns false instead of throwing.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is SpreadingSample))
                return false;
            // Unboxes a copy of the sample, then defers to the typed Equals so both overloads
            // share one definition of equality.
            SpreadingSample other = (SpreadingSample)obj;

            return Equals(other);
        }

        #endregion

        /// <summary>
        /// Adds exactly the fields Equals compares, so equal samples always produce equal hashes.
        /// The order of the Add calls affects the result, and HashCode is seeded per process, so
        /// hash values must not be persisted or compared across runs.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(machineSpeed);
            hashCode.Add(windSpeed);
            hashCode.Add(windDirection);
            hashCode.Add(spreaderDiscSpeedLeft);
            hashCode.Add(spreaderDiscSpeedRight);
            hashCode.Add(shutterPositionLeft);
            hashCode.Add(shutterPositionRight);
            hashCode.Add(workingWidth);
            hashCode.Add(spreadingDisc);
            hashCode.Add(spreadDiscNominalSpeed);
            hashCode.Add(deliverySystemPositionLeft);
            hashCode.Add(deliverySystemPositionRight);
            hashCode.Add(throwingAngle50CorrectedLeft);
            hashCode.Add(throwingAngle50CorrectedRight);
            hashCode.Add(throwDistance50Left);
            hashCode.Add(throwDistance50Right);
            hashCode.Add(argusXTAutoControlLeft);
            hashCode.Add(argusXTAutoControlRight);
            hashCode.Add(argusXTAutoOpt);
            hashCode.Add(windControlAutoOpt);
            hashCode.Add(argusXTOffsetThrowDir);
            hashCode.Add(argusXTOffsetDiscSpeed);
            hashCode.Add(receivedAt);
            // Produces the final value. The HashCode instance is not used again after this call.
            return hashCode.ToHashCode();
        }
    }
}
