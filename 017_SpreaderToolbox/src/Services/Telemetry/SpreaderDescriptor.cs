/*
 * Describes where each spreader signal sits in its CAN frames and how its bits map to a typed
 * value. Every descriptor is a ParseInstruction holding an identifier filter or a fixed
 * identifier, a multiplexer value, a start bit and width, an offset, bounds, an optional factor
 * and a name, which ToDescriptor then pairs with a unit. Incoming signals go through
 * IncomingGeneral or IncomingSpreader, which attach one of two identifier filters. Outgoing
 * signals go through Outgoing, which attaches one fixed identifier. All instances are built once,
 * during static initialization, in declaration order.
 */
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Filters;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Extensions;
using Selviria.IoM.AppFramework.Telemetry.Core.Parsing;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.ArgusXTOnline.Common;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.ArgusXTOnline.Lifecycle.Models;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.Models.Intern.ArgusXt;
using Zenvabex.Can.Filters;
using System;

namespace SpreaderToolbox.Services.Telemetry
{
    /// <summary>
    /// Holds only static, get-only descriptors, so callers share one instance per signal. Signals
    /// that use the same multiplexer value share a frame, and their start bits and widths are laid
    /// out so that they do not overlap.
    /// </summary>
    public static class SpreaderDescriptor
    {
        /// <summary>
        /// Keeps only bits 16–23 of an identifier for comparison. With this mask, 0x184A1234 and
        /// 0x004AFFFF both match the general filter, because only the 0x4A byte is compared.
        /// </summary>
        private const uint FILTER_MASK_PGN = 0x00FF0000u;

        /// <summary>
        /// Static property initializers run in textual order. Both filters must stay declared above
        /// every descriptor: IncomingGeneral and IncomingSpreader read them while the descriptors
        /// are being built, and a filter declared further down would still be null at that point.
        /// </summary>
        public static IFilterConfiguration FILTER_INCOMING_GENERAL { get; } = new FilterConfiguration(0x004A0000u, FILTER_MASK_PGN);

        /// <summary>
        /// Differs from the general filter only in the masked byte (0x49 instead of 0x4A), so it
        /// sorts incoming frames by that byte alone.
        /// </summary>
        public static IFilterConfiguration FILTER_INCOMING_SPREADER { get; } = new FilterConfiguration(0x00490000u, FILTER_MASK_PGN);

        /// <summary>
        /// A 16-bit field with a 0.01 step covers 65536 steps. The bounds span 655.35: -327.68 +
        /// 65535 × 0.01 = 327.67.
        /// </summary>
        public static IDescriptor<float> MachineSpeed { get; }
            = IncomingGeneral(Multiplexer.ModularPowerTransmissionA, 8, 16, 0, -327.68f, 327.67f, 0.01f, nameof(MachineSpeed)).ToDescriptor(SpreaderSignalUnit.SPEED_METER_PER_SECOND);

        /// <summary>
        /// Uses 10 bits with a 0.1 step, giving 1024 steps from -51.2 to 51.1. WindDirection
        /// follows in the same frame, starting at bit 19, after this field ends at bit 17.
        /// </summary>
        public static IDescriptor<float> WindSpeed { get; }
            = IncomingGeneral(Multiplexer.MachineWeather, 8, 10, 0, -51.2f, 51.1f, 0.1f, nameof(WindSpeed)).ToDescriptor(SpreaderSignalUnit.SPEED_METER_PER_SECOND);

        /// <summary>
        /// No factor is passed, so the raw 9-bit count is the value, capped at 2^9 − 1 = 511.
        /// </summary>
        public static IDescriptor<ushort> WindDirection { get; }
            = IncomingGeneral(Multiplexer.MachineWeather, 19, 9, (ushort)0, (ushort)0, (ushort)511, name: nameof(WindDirection)).ToDescriptor(SpreaderSignalUnit.ANGLE_DEGREE);

        /// <summary>
        /// The maximum 2^11 − 1 = 2047 is computed with Math.Pow as a double and then cast to
        /// ushort. This is exact for these small powers of two.
        /// </summary>
        public static IDescriptor<ushort> SpreaderDiscSpeedLeft { get; }
            = IncomingSpreader(Multiplexer.SpreaderDisc, 8, 11, (ushort)0, (ushort)0, (ushort)(Math.Pow(2, 11) - 1), name: nameof(SpreaderDiscSpeedLeft)).ToDescriptor(SpreaderSignalUnit.ROTATION_REVOLUTIONS_PER_MINUTE);

        /// <summary>
        /// Starts at bit 19, right after the left disc field (bits 8–18), so both 11-bit speeds
        /// share one frame back to back.
        /// </summary>
        public static IDescriptor<ushort> SpreaderDiscSpeedRight { get; }
            = IncomingSpreader(Multiplexer.SpreaderDisc, 19, 11, (ushort)0, (ushort)0, (ushort)(Math.Pow(2, 11) - 1), name: nameof(SpreaderDiscSpeedRight)).ToDescriptor(SpreaderSignalUnit.ROTATION_REVOLUTIONS_PER_MINUTE);

        /// <summary>
        /// 7 bits give a maximum of 127. The left field occupies bits 12–18 and leaves bits 8–11 of
        /// this frame to other signals.
        /// </summary>
        public static IDescriptor<byte> ShutterPositionLeft { get; }
            = IncomingSpreader(Multiplexer.Shutter, 12, 7, (byte)0, (byte)0, (byte)(Math.Pow(2, 7) - 1), name: nameof(ShutterPositionLeft)).ToDescriptor(SpreaderSignalUnit.RELATIVE_PERCENT);

        /// <summary>
        /// Occupies bits 19–25, directly after the left shutter field.
        /// </summary>
        public static IDescriptor<byte> ShutterPositionRight { get; }
            = IncomingSpreader(Multiplexer.Shutter, 19, 7, (byte)0, (byte)0, (byte)(Math.Pow(2, 7) - 1), name: nameof(ShutterPositionRight)).ToDescriptor(SpreaderSignalUnit.RELATIVE_PERCENT);

        /// <summary>
        /// Uses 10 bits at a 0.1 step: 1023 × 0.1 = 102.3. It shares its frame with SpreadingDisc
        /// (bits 59–63) and SpreadDiscNominalSpeed (bits 16–25).
        /// </summary>
        public static IDescriptor<float> WorkingWidth { get; }
            = IncomingSpreader(Multiplexer.OperationWeightSpreader1, 47, 10, 0, 0, 102.3f, 0.1f, nameof(WorkingWidth)).ToDescriptor(SpreaderSignalUnit.DISTANCE_METERS);

        /// <summary>
        /// The bounds come from EnumInspection over SpreaderDisc rather than being fixed numbers,
        /// so they follow whatever members the enum defines. The 5-bit width limits raw values to
        /// 0–31.
        /// </summary>
        public static IDescriptor<SpreaderDisc> SpreadingDisc { get; }
            = IncomingSpreader(Multiplexer.OperationWeightSpreader1, 59, 5, (SpreaderDisc)0, EnumInspection.MinValue<SpreaderDisc>(), EnumInspection.MaxValue<SpreaderDisc>(), name: nameof(SpreadingDisc)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// Uses 10 bits with no factor, so values run from 0 to 2^10 − 1 = 1023.
        /// </summary>
        public static IDescriptor<ushort> SpreadDiscNominalSpeed { get; }
            = IncomingSpreader(Multiplexer.OperationWeightSpreader1, 16, 10, (ushort)0, (ushort)0, (ushort)(Math.Pow(2, 10) - 1), name: nameof(SpreadDiscNominalSpeed)).ToDescriptor(SpreaderSignalUnit.ROTATION_REVOLUTIONS_PER_MINUTE);

        /// <summary>
        /// 7 bits hold 128 values, here bounded from -64 to 63. The left field is bits 8–14 and the
        /// right field starts at 15.
        /// </summary>
        public static IDescriptor<sbyte> DeliverySystemPositionLeft { get; }
            = IncomingSpreader(Multiplexer.SpreaderHardwareSetupInfo, 8, 7, (sbyte)0, (sbyte)(-64), (sbyte)63, name: nameof(DeliverySystemPositionLeft)).ToDescriptor(SpreaderSignalUnit.UNKNOWN);

        /// <summary>
        /// Occupies bits 15–21, directly after the left delivery system field.
        /// </summary>
        public static IDescriptor<sbyte> DeliverySystemPositionRight { get; }
            = IncomingSpreader(Multiplexer.SpreaderHardwareSetupInfo, 15, 7, (sbyte)0, (sbyte)(-64), (sbyte)63, name: nameof(DeliverySystemPositionRight)).ToDescriptor(SpreaderSignalUnit.UNKNOWN);

        /// <summary>
        /// This is the only incoming descriptor with a non-zero offset (25). The bounds span 102.3,
        /// which is 1023 steps of 0.1 for the 10-bit field at bits 44–53.
        /// </summary>
        public static IDescriptor<float> ThrowingAngle50CorrectedLeft { get; }
            = IncomingSpreader(Multiplexer.Argus, startBit: 44, length: 10, factor: 0.1f, offset: 25, minValue: -26.2f, maxValue: 76.1f, name: nameof(ThrowingAngle50CorrectedLeft)).ToDescriptor(SpreaderSignalUnit.ANGLE_DEGREE);

        /// <summary>
        /// Occupies bits 54–63, so together with the left angle it fills the top 20 bits of the
        /// 64-bit frame.
        /// </summary>
        public static IDescriptor<float> ThrowingAngle50CorrectedRight { get; }
            = IncomingSpreader(Multiplexer.Argus, startBit: 54, length: 10, factor: 0.1f, offset: 25, minValue: -26.2f, maxValue: 76.1f, name: nameof(ThrowingAngle50CorrectedRight)).ToDescriptor(SpreaderSignalUnit.ANGLE_DEGREE);



        /// <summary>
        /// Uses 9 bits with a 0.1 step: 511 × 0.1 = 51.1. Named arguments are used here, so the
        /// factor can sit before the offset.
        /// </summary>
        public static IDescriptor<float> ThrowDistance50Left { get; }
            = IncomingSpreader(Multiplexer.Argus, startBit: 8, length: 9, factor: 0.1f, offset: 0, minValue: 0, maxValue: 51.1f, name: nameof(ThrowDistance50Left)).ToDescriptor(SpreaderSignalUnit.DISTANCE_METERS);

        /// <summary>
        /// Occupies bits 17–25, directly after the left distance field (bits 8–16).
        /// </summary>
        public static IDescriptor<float> ThrowDistance50Right { get; }
            = IncomingSpreader(Multiplexer.Argus, startBit: 17, length: 9, factor: 0.1f, offset: 0, minValue: 0, maxValue: 51.1f, name: nameof(ThrowDistance50Right)).ToDescriptor(SpreaderSignalUnit.DISTANCE_METERS);

        /// <summary>
        /// IncomingBoolSpreader fixes the width at 1 and the range at false..true, so only the bit
        /// position varies. The left and right auto-control flags sit at adjacent bits 40 and 41.
        /// </summary>
        public static IDescriptor<bool> ArgusXTAutoControlLeft { get; }
            = IncomingBoolSpreader(Multiplexer.MachineControl, 40, name: nameof(ArgusXTAutoControlLeft)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// The right-side counterpart at bit 41, next to the left flag in the same frame.
        /// </summary>
        public static IDescriptor<bool> ArgusXTAutoControlRight { get; }
            = IncomingBoolSpreader(Multiplexer.MachineControl, 41, name: nameof(ArgusXTAutoControlRight)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// A single flag at bit 15 of the same frame as the auto-control bits.
        /// </summary>
        public static IDescriptor<bool> ArgusXTAutoOpt { get; }
            = IncomingBoolSpreader(Multiplexer.MachineControl, 15, name: nameof(ArgusXTAutoOpt)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// A single flag at bit 12, read from the same frame as ArgusXTAutoOpt.
        /// </summary>
        public static IDescriptor<bool> WindControlAutoOpt { get; }
            = IncomingBoolSpreader(Multiplexer.MachineControl, 12, name: nameof(WindControlAutoOpt)).ToDescriptor(SpreaderSignalUnit.NONE);

        //Internal ArgusXT Control Values

        public static IDescriptor<short> ArgusXTOffsetThrowDir { get; }
            = IncomingSpreader<short>(Multiplexer.ArgusXTWorkingStrategy, 40, 6, 0, -320, 310, 10, nameof(ArgusXTOffsetThrowDir)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// The explicit &lt;short&gt; type argument makes the integer literals bind as short;
        /// without it they would infer int. The throw-direction offset above uses 6 bits with
        /// factor 10: 64 steps span -320 to -320 + 63 × 10 = 310. Here 4 bits with factor 50 give
        /// 16 steps, from -400 to -400 + 15 × 50 = 350.
        /// </summary>
        public static IDescriptor<short> ArgusXTOffsetDiscSpeed { get; }
            = IncomingSpreader<short>(Multiplexer.ArgusXTWorkingStrategy, 46, 4, 0, -400, 350, 50, nameof(ArgusXTOffsetDiscSpeed)).ToDescriptor(SpreaderSignalUnit.ROTATION_REVOLUTIONS_PER_MINUTE);


        /// <summary>
        /// The binary literal equals 2^14 − 2 = 16382, one below the 14-bit all-ones value, so the
        /// maximum stays under the field's full range. The same bound is used for
        /// ShowAlarmMessageID.
        /// </summary>
        public static IDescriptor<AlarmMessageValue> AlarmMaskIdOfAcknowledgedAlarm { get; }
            = IncomingSpreader(Multiplexer.Ignore, 8, 14, (AlarmMessageValue)ushort.MinValue, (AlarmMessageValue)ushort.MinValue, maxValue: (AlarmMessageValue)0b011111111111110, name: nameof(AlarmMaskIdOfAcknowledgedAlarm)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// A single flag at bit 8 of its frame.
        /// </summary>
        public static IDescriptor<bool> MobileTestResultProcessed { get; }
            = IncomingBoolSpreader(Multiplexer.MobileTestRigMenuResult, 8, name: nameof(MobileTestResultProcessed)).ToDescriptor(SpreaderSignalUnit.NONE);


        //Part of the general Operation Weight Message UOW1
        public static IDescriptor<float> MeasuringCup1 { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader1, 8, 10, 0, 0, 102.3f, 0.1f, nameof(MeasuringCup1)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// The four measuring cups are consecutive 10-bit fields at bits 8, 18, 28 and 38. Each has
        /// a 0.1 step and runs from 0 to 102.3. Moving one start bit would overlap a neighbour.
        /// </summary>
        public static IDescriptor<float> MeasuringCup2 { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader1, 18, 10, 0, 0, 102.3f, 0.1f, nameof(MeasuringCup2)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// Covers bits 28–37.
        /// </summary>
        public static IDescriptor<float> MeasuringCup3 { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader1, 28, 10, 0, 0, 102.3f, 0.1f, nameof(MeasuringCup3)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// Covers bits 38–47, ending right before ResultMobileTestRigMenu at bit 48.
        /// </summary>
        public static IDescriptor<float> MeasuringCup4 { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader1, 38, 10, 0, 0, 102.3f, 0.1f, nameof(MeasuringCup4)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// OutgoingBool writes a single bit at position 48 of the same frame as the cups.
        /// </summary>
        public static IDescriptor<bool> ResultMobileTestRigMenu { get; }
            = OutgoingBool(Multiplexer.OperationWeightToSpreader1, 48, name: nameof(ResultMobileTestRigMenu)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// A one-bit numeric field holding 0 or 1, typed as byte rather than bool.
        /// </summary>
        public static IDescriptor<byte> TypeOfTestRig { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader1, 49, 1, (byte)0, (byte)0, (byte)1, name: nameof(TypeOfTestRig)).ToDescriptor(SpreaderSignalUnit.NONE);


        /// <summary>
        /// Bit 50. It sits between TypeOfTestRig (bit 49) and the disc speed change field starting
        /// at bit 51.
        /// </summary>
        public static IDescriptor<bool> XTonlineResult { get; }
            = OutgoingBool(Multiplexer.OperationWeightToSpreader1, 50, name: nameof(XTonlineResult)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// 3 bits with factor 100 give 8 steps: -400 + 7 × 100 = 300. The field covers bits 51–53.
        /// </summary>
        public static IDescriptor<short> XTonResultChangeDiscSpeed { get; }
            = Outgoing<short>(Multiplexer.OperationWeightToSpreader1, 51, 3, 0, -400, 300, 100, nameof(XTonResultChangeDiscSpeed)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// Covers bits 54–59 with the same 6-bit, factor 10, -320..310 scaling as
        /// ArgusXTOffsetThrowDir.
        /// </summary>
        public static IDescriptor<short> XTonResultChangeThrowingDirection { get; }
            = Outgoing<short>(Multiplexer.OperationWeightToSpreader1, 54, 6, 0, -320, 310, 10, nameof(XTonResultChangeThrowingDirection)).ToDescriptor(SpreaderSignalUnit.NONE);

        //Part of the general Operation Weight Message UOW5
        public static IDescriptor<bool> ArgusXTonlineCalculationActive { get; }
            = OutgoingBool(Multiplexer.OperationWeightToSpreader5, 8, name: nameof(ArgusXTonlineCalculationActive)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// The calculation flag above is bit 8. This 2-bit enum field covers bits 9–10, with its
        /// default and minimum both set to IgnoreAnomalyWarning.
        /// </summary>
        public static IDescriptor<AnomalyValue> AnomalyInSpreadPattern { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader5, 9, 2, AnomalyValue.IgnoreAnomalyWarning, AnomalyValue.IgnoreAnomalyWarning, maxValue: AnomalyValue.AnomalyFromUnevenSpread, name: nameof(AnomalyInSpreadPattern)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// 14 bits at 11–24, bounded like AlarmMaskIdOfAcknowledgedAlarm so the outgoing and
        /// acknowledged IDs share one range.
        /// </summary>
        public static IDescriptor<AlarmMessageValue> ShowAlarmMessageID { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader5, 11, 14, (AlarmMessageValue)ushort.MinValue, (AlarmMessageValue)ushort.MinValue, maxValue: (AlarmMessageValue)0b011111111111110, name: nameof(ShowAlarmMessageID)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// A single flag at bit 25, directly after the alarm ID.
        /// </summary>
        public static IDescriptor<bool> RecommendSpreadQualityTest { get; }
            = OutgoingBool(Multiplexer.OperationWeightToSpreader5, 25, name: nameof(RecommendSpreadQualityTest)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// 3 bits could carry 0–7, but the maximum is the cast value 6.
        /// </summary>
        public static IDescriptor<MachineWorkingMode> CurrentMachineWorkingMode { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader5, 26, 3, (MachineWorkingMode)0, (MachineWorkingMode)0, maxValue: (MachineWorkingMode)6, name: nameof(CurrentMachineWorkingMode)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// 2 bits at 29–30. The default is Background, while the bounds come from the enum's own
        /// minimum and maximum.
        /// </summary>
        public static IDescriptor<ArgusXTState> OnlineInFocus { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader5, 29, 2, ArgusXTState.Background, minValue: EnumInspection.MinValue<ArgusXTState>(), maxValue: EnumInspection.MaxValue<ArgusXTState>(), name: nameof(OnlineInFocus)).ToDescriptor(SpreaderSignalUnit.NONE);


        /// <summary>
        /// 11 bits with a 0.1 step give 2048 steps: -102.4 + 2047 × 0.1 = 102.3. The same scaling
        /// is repeated in the frames of multiplexers 17 and 18.
        /// </summary>
        public static IDescriptor<float> NormThrowingWidthSkTram0 { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader16, startBit: 8, length: 11, factor: 0.1f, offset: 0, minValue: -102.4f, maxValue: 102.3f, name: nameof(NormThrowingWidthSkTram0)).ToDescriptor(SpreaderSignalUnit.DISTANCE_METERS);

        /// <summary>
        /// 11 bits with a 0.1 step starting at zero: 2047 × 0.1 = 204.7.
        /// </summary>
        public static IDescriptor<float> NormThrowingAngleSkTram0 { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader16, startBit: 19, length: 11, factor: 0.1f, offset: 0, minValue: 0, maxValue: 204.7f, name: nameof(NormThrowingAngleSkTram0)).ToDescriptor(SpreaderSignalUnit.ANGLE_DEGREE);

        /// <summary>
        /// 15 bits at 30–44 with no factor, up to 2^15 − 1 = 32767.
        /// </summary>
        public static IDescriptor<ushort> LengthOfNormTramArray { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader16, startBit: 30, length: 15, offset: (ushort)0, minValue: (ushort)0, maxValue: (ushort)(Math.Pow(2, 15) - 1), name: nameof(LengthOfNormTramArray)).ToDescriptor(SpreaderSignalUnit.QUANTITY_TRAMLINES);

        /// <summary>
        /// 13 bits at 45–57, up to 2^13 − 1 = 8191.
        /// </summary>
        public static IDescriptor<ushort> LengthOfCurrentTramlineInSeconds { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader16, startBit: 45, length: 13, offset: (ushort)0, minValue: (ushort)0, maxValue: (ushort)(Math.Pow(2, 13) - 1), name: nameof(LengthOfCurrentTramlineInSeconds)).ToDescriptor(SpreaderSignalUnit.TIME_SECONDS);

        /// <summary>
        /// Same bit layout as the width field of multiplexer 16 (bits 8–18), but placed in the
        /// frame of multiplexer 17.
        /// </summary>
        public static IDescriptor<float> NormThrowingWidthSkPairs { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader17, startBit: 8, length: 11, factor: 0.1f, offset: 0, minValue: -102.4f, maxValue: 102.3f, name: nameof(NormThrowingWidthSkPairs)).ToDescriptor(SpreaderSignalUnit.DISTANCE_METERS);

        /// <summary>
        /// Bits 19–29 with the 0..204.7 scaling used by the other norm angle fields.
        /// </summary>
        public static IDescriptor<float> NormThrowingAngleSkPairs { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader17, startBit: 19, length: 11, factor: 0.1f, offset: 0, minValue: 0, maxValue: 204.7f, name: nameof(NormThrowingAngleSkPairs)).ToDescriptor(SpreaderSignalUnit.DISTANCE_METERS);

        /// <summary>
        /// 4 bits at 30–33, capped at 15.
        /// </summary>
        public static IDescriptor<ushort> SpreadPatternAnomalyTram { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader17, startBit: 30, length: 4, offset: (ushort)0, minValue: (ushort)0, maxValue: (ushort)(Math.Pow(2, 4) - 1), name: nameof(SpreadPatternAnomalyTram)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// A flag at bit 34. The width flag follows at bit 35.
        /// </summary>
        public static IDescriptor<bool> AnomalyInThrowingAngleSk { get; }
            = OutgoingBool(Multiplexer.OperationWeightToSpreader17, 34, name: nameof(AnomalyInThrowingAngleSk)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// A flag at bit 35, just before the delta angle field starts at 36.
        /// </summary>
        public static IDescriptor<bool> AnomalyInThrowingWidthSk { get; }
            = OutgoingBool(Multiplexer.OperationWeightToSpreader17, 35, name: nameof(AnomalyInThrowingWidthSk)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// 10 bits at 36–45, from 0 to 102.3 in 0.1 steps.
        /// </summary>
        public static IDescriptor<float> DeltaThrowingAngleSkToPT1 { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader17, startBit: 36, length: 10, factor: 0.1f, offset: 0, minValue: 0, maxValue: 102.3f, name: nameof(DeltaThrowingAngleSkToPT1)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// 8 bits at 46–53: 255 × 0.1 = 25.5.
        /// </summary>
        public static IDescriptor<float> DeltaThrowingWidthSkToPT1 { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader17, startBit: 46, length: 8, factor: 0.1f, offset: 0, minValue: 0, maxValue: 25.5f, name: nameof(DeltaThrowingWidthSkToPT1)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// Repeats the ±102.3 norm width layout at bits 8–18, here in the frame of multiplexer 18.
        /// </summary>
        public static IDescriptor<float> NormThrowingWidthSkTramP4 { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader18, startBit: 8, length: 11, factor: 0.1f, offset: 0, minValue: -102.4f, maxValue: 102.3f, name: nameof(NormThrowingWidthSkTramP4)).ToDescriptor(SpreaderSignalUnit.DISTANCE_METERS);

        /// <summary>
        /// Bits 19–29, from 0 to 204.7.
        /// </summary>
        public static IDescriptor<float> NormThrowingAngleSkTramP4 { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader18, startBit: 19, length: 11, factor: 0.1f, offset: 0, minValue: 0, maxValue: 204.7f, name: nameof(NormThrowingAngleSkTramP4)).ToDescriptor(SpreaderSignalUnit.ANGLE_DEGREE);

        /// <summary>
        /// Bits 30–40, scaled the same way as the angle fields (0..204.7).
        /// </summary>
        public static IDescriptor<float> NormThrowWidthSkTramP4AngleEq { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader18, startBit: 30, length: 11, factor: 0.1f, offset: 0, minValue: 0, maxValue: 204.7f, name: nameof(NormThrowWidthSkTramP4AngleEq)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// A single flag at bit 41.
        /// </summary>
        public static IDescriptor<bool> AnomalyInReferences { get; }
            = OutgoingBool(Multiplexer.OperationWeightToSpreader18, 41, name: nameof(AnomalyInReferences)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// The offset of -1 moves the range down by one: the 10-bit span of 102.3 runs from -1 to
        /// -1 + 102.3 = 101.3.
        /// </summary>
        public static IDescriptor<float> DistanceToNearestReference { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader18, startBit: 42, length: 10, factor: 0.1f, offset: -1, minValue: -1, maxValue: 101.3f, name: nameof(DistanceToNearestReference)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// A 3-bit enum at bits 52–54 with Excelent as its default. The bounds follow the
        /// DistributionQuality members.
        /// </summary>
        public static IDescriptor<DistributionQuality> QualityOfNearestReference { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader18, 52, 3, DistributionQuality.Excelent, EnumInspection.MinValue<DistributionQuality>(), EnumInspection.MaxValue<DistributionQuality>(), name: nameof(QualityOfNearestReference)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// A 2-bit enum at bits 55–56 with InitialDiaryReference as its default.
        /// </summary>
        public static IDescriptor<SpreadingReferenceType> TypeOfNearestReference { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader18, 55, 2, SpreadingReferenceType.InitialDiaryReference, EnumInspection.MinValue<SpreadingReferenceType>(), EnumInspection.MaxValue<SpreadingReferenceType>(), name: nameof(TypeOfNearestReference)).ToDescriptor(SpreaderSignalUnit.NONE);



        /// <summary>
        /// 7 bits at 8–14, from 0 to 127.
        /// </summary>
        public static IDescriptor<byte> MinShutterOpening { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader19, startBit: 8, length: 7, offset: (byte)0, minValue: (byte)0, maxValue: (byte)(Math.Pow(2, 7) - 1), name: nameof(MinShutterOpening)).ToDescriptor(SpreaderSignalUnit.RELATIVE_PERCENT);

        /// <summary>
        /// 10 bits at 15–24 with a 0.1 step, from 0 to 102.3.
        /// </summary>
        public static IDescriptor<float> ToleranceThrowingWidthTram { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader19, startBit: 15, length: 10, factor: 0.1f, offset: 0, minValue: 0, maxValue: 102.3f, name: nameof(ToleranceThrowingWidthTram)).ToDescriptor(SpreaderSignalUnit.DISTANCE_METERS);

        /// <summary>
        /// 7 bits at 25–31 with no factor, typed as ushort, although its maximum of 127 would also
        /// fit a byte.
        /// </summary>
        public static IDescriptor<ushort> ToleranceThrowingAngleTram { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader19, startBit: 25, length: 7, offset: (ushort)0, minValue: (ushort)0, maxValue: (ushort)(Math.Pow(2, 7) - 1), name: nameof(ToleranceThrowingAngleTram)).ToDescriptor(SpreaderSignalUnit.ANGLE_DEGREE);

        /// <summary>
        /// 10 bits at 32–41, from 0 to 102.3.
        /// </summary>
        public static IDescriptor<float> ToleranceRadiusReferenceMode { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader19, startBit: 32, length: 10, factor: 0.1f, offset: 0, minValue: 0, maxValue: 102.3f, name: nameof(ToleranceRadiusReferenceMode)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// 7 bits with a 0.01 step: 127 × 0.01 = 1.27. This is the only outgoing field with that
        /// finer step.
        /// </summary>
        public static IDescriptor<float> PT1FilterValueTramLines { get; }
            = Outgoing(Multiplexer.OperationWeightToSpreader19, startBit: 42, length: 7, factor: 0.01f, offset: 0, minValue: 0, maxValue: 1.27f, name: nameof(PT1FilterValueTramLines)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// A flag at bit 49, directly after the PT1 value ends at bit 48.
        /// </summary>
        public static IDescriptor<bool> TramLineModeActive { get; }
            = OutgoingBool(Multiplexer.OperationWeightToSpreader19, 49, name: nameof(TramLineModeActive)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// A flag at bit 50, next to the tram line flag.
        /// </summary>
        public static IDescriptor<bool> ReferenceModeActive { get; }
            = OutgoingBool(Multiplexer.OperationWeightToSpreader19, 50, name: nameof(ReferenceModeActive)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// A 27-bit field starting at bit 8, so it ends at bit 34 of its frame.
        /// </summary>
        public static IDescriptor<uint> SpreadSettingID { get; }
            = Outgoing(Multiplexer.SpreaderReferenceSetting, startBit: 8, length: 27, offset: (uint)0, minValue: (uint)0, maxValue: (uint)Math.Pow(2, 27), name: nameof(SpreadSettingID)).ToDescriptor(SpreaderSignalUnit.NONE);

        /// <summary>
        /// 56 bits from bit 8 reach bit 63, filling every byte of the frame from the second one
        /// onward.
        /// </summary>
        public static IDescriptor<ulong> EasyCheckUTCTimestamp { get; }
            = Outgoing(Multiplexer.SpreaderEasyCheckMaterial, startBit: 8, length: 56, offset: (ulong)0, minValue: (ulong)0, maxValue: (ulong)Math.Pow(2, 56), name: nameof(EasyCheckUTCTimestamp)).ToDescriptor(SpreaderSignalUnit.TIME_MILLISECONDS);

        //Helper
        private static ParseInstruction<T> IncomingGeneral<T>(Multiplexer multiplexer, byte startBit, byte length, T offset, T minValue, T maxValue, T? factor = null, string name = null) where T : struct, IComparable => new ParseInstruction<T>(SpreaderDescriptor.FILTER_INCOMING_GENERAL, multiplexer, startBit, length, offset, minValue, maxValue, factor, name);
        /// <summary>
        /// IncomingGeneral above builds a ParseInstruction bound to FILTER_INCOMING_GENERAL and
        /// passes its arguments through unchanged. This bool variant fixes a width of 1 and the
        /// range false..true and passes no factor.
        /// </summary>
        private static ParseInstruction<bool> IncomingBoolGeneral(Multiplexer multiplexer, byte startBit, string name = null) => IncomingGeneral(multiplexer, startBit, 1, false, false, true, name: name);

        /// <summary>
        /// Same as IncomingGeneral but bound to FILTER_INCOMING_SPREADER. The struct and
        /// IComparable constraints allow enums, numbers and bool, and make T? a nullable factor
        /// that defaults to null.
        /// </summary>
        private static ParseInstruction<T> IncomingSpreader<T>(Multiplexer multiplexer, byte startBit, byte length, T offset, T minValue, T maxValue, T? factor = null, string name = null) where T : struct, IComparable => new ParseInstruction<T>(SpreaderDescriptor.FILTER_INCOMING_SPREADER, multiplexer, startBit, length, offset, minValue, maxValue, factor, name);
        /// <summary>
        /// The one-bit bool shortcut used for every incoming flag in this class.
        /// </summary>
        private static ParseInstruction<bool> IncomingBoolSpreader(Multiplexer multiplexer, byte startBit, string name = null) => IncomingSpreader(multiplexer, startBit, 1, false, false, true, name: name);

        /// <summary>
        /// Uses a fixed identifier instead of a filter. Masked with FILTER_MASK_PGN, 0x1849A0DA
        /// gives 0x00490000, the same byte that FILTER_INCOMING_SPREADER matches.
        /// </summary>
        private static ParseInstruction<T> Outgoing<T>(Multiplexer multiplexer, byte startBit, byte length, T offset, T minValue, T maxValue, T? factor = null, string name = null) where T : struct, IComparable => new ParseInstruction<T>(0x1849A0DAu, multiplexer, startBit, length, offset, minValue, maxValue, factor, name);
        /// <summary>
        /// The one-bit bool shortcut used for every outgoing flag, with the same fixed identifier
        /// as Outgoing.
        /// </summary>
        private static ParseInstruction<bool> OutgoingBool(Multiplexer multiplexer, byte startBit, string name = null) => Outgoing(multiplexer, startBit, 1, false, false, true, name: name);
    }
}
