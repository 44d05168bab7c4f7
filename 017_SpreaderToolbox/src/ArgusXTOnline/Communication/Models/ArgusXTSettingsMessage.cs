/*
 * Packs the ArgusXT tolerance and mode settings into one outgoing debug message. The seven values
 * are set once in the constructor and read only by Fill. The base class calls Fill on every read
 * of Data, and Fill appends each value with its descriptor after the shared identifier.
 */
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Description.ValidityTables;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Models
{
    public class ArgusXTSettingsMessage : BaseOutgoingMessage, IDebugMessage
    {
        public byte MinShutterOpening { get; }

        public float ToleranceThrowingWidthTram { get; }

        /// <summary>
        /// The angle tolerance is a whole-number ushort (0 to 65535), unlike the float width and
        /// radius tolerances, so callers must convert a fractional angle before constructing.
        /// </summary>
        public ushort ToleranceThrowingAngleTram { get; }

        public float ToleranceRadiusReferenceMode { get; }

        public float PT1FilterValueTramLines { get; }

        public bool TramLineModeActive { get; }

        public bool ReferenceModeActive { get; }

        public ArgusXTSettingsMessage(
            byte minShutterOpening, float toleranceThrowingWidthTram, ushort toleranceThrowingAngleTram,
            float toleranceRadiusReferenceMode, float pt1FilterValueTramLines, bool tramLineModeActive, bool referenceModeActive) : base()
        {
            MinShutterOpening = minShutterOpening;
            ToleranceThrowingWidthTram = toleranceThrowingWidthTram;
            ToleranceThrowingAngleTram = toleranceThrowingAngleTram;
            ToleranceRadiusReferenceMode = toleranceRadiusReferenceMode;
            PT1FilterValueTramLines = pt1FilterValueTramLines;
            TramLineModeActive = tramLineModeActive;
            ReferenceModeActive = referenceModeActive;
        }

        /// <summary>
        /// Each property goes out under the descriptor of the same name, with the not-available
        /// fallback. The two mode flags are separate bools, so tramline mode and reference mode are
        /// reported independently and can both be true.
        /// </summary>
        protected override void Fill(MessagePayloadBuilder payload)
        {
            payload
                .AppendValueOrFallback(MinShutterOpening, SpreaderDescriptor.MinShutterOpening, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(ToleranceThrowingWidthTram, SpreaderDescriptor.ToleranceThrowingWidthTram, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(ToleranceThrowingAngleTram, SpreaderDescriptor.ToleranceThrowingAngleTram, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(ToleranceRadiusReferenceMode, SpreaderDescriptor.ToleranceRadiusReferenceMode, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(PT1FilterValueTramLines, SpreaderDescriptor.PT1FilterValueTramLines, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(TramLineModeActive, SpreaderDescriptor.TramLineModeActive, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(ReferenceModeActive, SpreaderDescriptor.ReferenceModeActive, FallbackValue.UsedIfNoValuePresent);
        }
    }
}
