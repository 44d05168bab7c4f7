/*
 * Carries the outcome of a mobile test-rig measurement: four cup readings, the test-rig result
 * flag and rig type, and the online result with its suggested changes to disc speed and throwing
 * direction. It is not an IDebugMessage, so it cannot be put on the debug queue and must be passed
 * to a sender another way. All nine values are fixed at construction, and Fill appends each one
 * with its descriptor and the not-available fallback.
 */
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Description.ValidityTables;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Models
{
    public class MobileTestResultMessage : BaseOutgoingMessage
    {
        public float MeasuringCup1 { get; }

        public float MeasuringCup2 { get; }

        public float MeasuringCup3 { get; }

        public float MeasuringCup4 { get; }

        public bool ResultMobileTestRigMenu { get; }

        /// <summary>
        /// A plain byte rather than an enum, so any value from 0 to 255 is accepted and sent as
        /// given.
        /// </summary>
        public byte TypeOfTestRig { get; }

        public bool XTonlineResult { get; }

        /// <summary>
        /// Signed shorts (-32768 to 32767), so the suggested changes can be negative as well as
        /// positive.
        /// </summary>
        public short XTonResultChangeDiscSpeed { get; }

        public short XTonResultChangeThrowingDirection { get; }

        /// <summary>
        /// Stores the arguments as given. Nothing is range-checked, so any float cup reading is
        /// passed on to the payload unchanged.
        /// </summary>
        public MobileTestResultMessage(float measuringCup1, float measuringCup2, float measuringCup3, float measuringCup4, bool resultMobileTestRigMenu, byte typeOfTestRig, bool xTonlineResult, short xTonResultChangeDiscSpeed, short xTonResultChangeThrowingDirection) : base()
        {
            MeasuringCup1 = measuringCup1;
            MeasuringCup2 = measuringCup2;
            MeasuringCup3 = measuringCup3;
            MeasuringCup4 = measuringCup4;
            ResultMobileTestRigMenu = resultMobileTestRigMenu;
            TypeOfTestRig = typeOfTestRig;
            XTonlineResult = xTonlineResult;
            XTonResultChangeDiscSpeed = xTonResultChangeDiscSpeed;
            XTonResultChangeThrowingDirection = xTonResultChangeThrowingDirection;
        }
        protected override void Fill(MessagePayloadBuilder payload)
        {
            payload
                .AppendValueOrFallback(MeasuringCup1, SpreaderDescriptor.MeasuringCup1, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(MeasuringCup2, SpreaderDescriptor.MeasuringCup2, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(MeasuringCup3, SpreaderDescriptor.MeasuringCup3, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(MeasuringCup4, SpreaderDescriptor.MeasuringCup4, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(ResultMobileTestRigMenu, SpreaderDescriptor.ResultMobileTestRigMenu, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(TypeOfTestRig, SpreaderDescriptor.TypeOfTestRig, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(XTonlineResult, SpreaderDescriptor.XTonlineResult, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(XTonResultChangeDiscSpeed, SpreaderDescriptor.XTonResultChangeDiscSpeed, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(XTonResultChangeThrowingDirection, SpreaderDescriptor.XTonResultChangeThrowingDirection, FallbackValue.UsedIfNoValuePresent);
        }
    }
}
