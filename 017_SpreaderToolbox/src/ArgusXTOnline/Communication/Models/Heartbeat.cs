/*
 * Heartbeat state sent once per cycle: whether online calculation is active, the machine working
 * mode, the spread-pattern anomaly, the alarm to show, whether a spread quality test is
 * recommended, and the lifecycle state. It is not an IDebugMessage, so it never goes through the
 * debug queue. HeartbeatMessageService builds a new one from current service state for every cycle
 * of the cyclic sender. Fill appends the six properties, each with its descriptor.
 */
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Description.ValidityTables;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.Lifecycle.Models;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Models
{
    public class Heartbeat : BaseOutgoingMessage
    {
        public const byte MULTIPLEXER = 0x10;

        public AlarmMessageValue AlarmMessage { get; } = AlarmMessageValue.NONE;

        /// <summary>
        /// Every property is set here and nothing changes it afterwards, so an instance always
        /// serializes the same state. A newer state needs a new Heartbeat.
        /// </summary>
        public Heartbeat(bool onlineCalculationActive, MachineWorkingMode currentMachineWorkingMode, AnomalyValue anomalyInSpreadPattern, AlarmMessageValue alarmMessage, bool recommendSpreadQualityTest, ArgusXTState onlineInFocus) : base()
        {
            OnlineCalculationActive = onlineCalculationActive;
            CurrentMachineWorkingMode = currentMachineWorkingMode;
            AnomalyInSpreadPattern = anomalyInSpreadPattern;
            AlarmMessage = alarmMessage;
            RecommendSpreadQualityTest = recommendSpreadQualityTest;
            OnlineInFocus = onlineInFocus;
        }

        public bool OnlineCalculationActive { get; }

        public MachineWorkingMode CurrentMachineWorkingMode { get; }

        public AnomalyValue AnomalyInSpreadPattern { get; }

        public bool RecommendSpreadQualityTest { get; }

        public ArgusXTState OnlineInFocus { get; }

        /// <summary>
        /// The anomaly passes its own fallback (the default AnomalyValue) instead of
        /// FallbackValue.UsedIfNoValuePresent, which sends a field as not available (all bits set).
        /// Keep this in mind when extending that enum.
        /// </summary>
        protected override void Fill(MessagePayloadBuilder payload)
        {
            // Several descriptor names differ from the property names: OnlineCalculationActive
            // goes out as ArgusXTonlineCalculationActive, AlarmMessage as ShowAlarmMessageID, and
            // the lifecycle state as OnlineInFocus. Search by descriptor when tracing a field.
            payload
                .AppendValueOrFallback(OnlineCalculationActive, SpreaderDescriptor.ArgusXTonlineCalculationActive, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(CurrentMachineWorkingMode, SpreaderDescriptor.CurrentMachineWorkingMode, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(AnomalyInSpreadPattern, SpreaderDescriptor.AnomalyInSpreadPattern, default(AnomalyValue))
                .AppendValueOrFallback(AlarmMessage, SpreaderDescriptor.ShowAlarmMessageID, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(RecommendSpreadQualityTest, SpreaderDescriptor.RecommendSpreadQualityTest, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(OnlineInFocus, SpreaderDescriptor.OnlineInFocus, FallbackValue.UsedIfNoValuePresent);
        }
    }
}
