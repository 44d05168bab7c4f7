using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Description.ValidityTables;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Models
{
    /// <summary>
    /// Debug message with the PT1 filter value of the tram line pairs, the anomaly counter and the
    /// deltas of the last pair. They are sent under the Pairs descriptors.
    /// </summary>
    public class PT1OfTramlinePairsMessage : BaseOutgoingMessage, IDebugMessage
    {
        public float NormThrowingWidthSkPairs { get; }

        public float NormThrowingAngleSkPairs { get; }

        public ushort SpreadPatternAnomalyTram { get; }

        public bool AnomalyInThrowingAngleSk { get; }

        public bool AnomalyInThrowingWidthSk { get; }

        public float DeltaThrowingAngleSkToPT1 { get; }

        public float DeltaThrowingWidthSkToPT1 { get; }

        public PT1OfTramlinePairsMessage(float normThrowingWidthSkPairs, float normThrowingAngleSkPairs, ushort spreadPatternAnomalyTram, bool anomalyInThrowingAngleSk, bool anomalyInThrowingWidthSk, float deltaThrowingAngleSkToPT1, float deltaThrowingWidthSkToPT1) : base()
        {
            NormThrowingWidthSkPairs = normThrowingWidthSkPairs;
            NormThrowingAngleSkPairs = normThrowingAngleSkPairs;
            SpreadPatternAnomalyTram = spreadPatternAnomalyTram;
            AnomalyInThrowingAngleSk = anomalyInThrowingAngleSk;
            AnomalyInThrowingWidthSk = anomalyInThrowingWidthSk;
            DeltaThrowingAngleSkToPT1 = deltaThrowingAngleSkToPT1;
            DeltaThrowingWidthSkToPT1 = deltaThrowingWidthSkToPT1;
        }

        protected override void Fill(MessagePayloadBuilder payload)
        {
            payload
                .AppendValueOrFallback(NormThrowingWidthSkPairs, SpreaderDescriptor.NormThrowingWidthSkPairs, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(NormThrowingAngleSkPairs, SpreaderDescriptor.NormThrowingAngleSkPairs, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(SpreadPatternAnomalyTram, SpreaderDescriptor.SpreadPatternAnomalyTram, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(AnomalyInThrowingAngleSk, SpreaderDescriptor.AnomalyInThrowingAngleSk, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(AnomalyInThrowingWidthSk, SpreaderDescriptor.AnomalyInThrowingWidthSk, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(DeltaThrowingAngleSkToPT1, SpreaderDescriptor.DeltaThrowingAngleSkToPT1, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(DeltaThrowingWidthSkToPT1, SpreaderDescriptor.DeltaThrowingWidthSkToPT1, FallbackValue.UsedIfNoValuePresent);
        }
    }
}
