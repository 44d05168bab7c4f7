/*
 * Holds one set of anomaly-detection results measured against the spreading references and sends
 * them as an outgoing debug message. The values are fixed at construction. Each read of Data hands
 * them to Fill, which appends all seven, each with its matching descriptor, onto a payload that
 * starts with the shared identifier. Because the class is an IDebugMessage, it can be put on the
 * debug queue and go out in the next cycle of the cyclic sender.
 */
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Description.ValidityTables;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Models
{
    public class AnomalyDetectionSpreadingTableMessage : BaseOutgoingMessage, IDebugMessage
    {
        public float NormThrowingWidthSkTramP4 { get; }

        public float NormThrowingAngleSkTramP4 { get; }

        public float NormThrowWidthSkTramP4AngleEq { get; }

        public bool AnomalyInReferences { get; }

        public float DistanceToNearestReference { get; }

        public SpreaderToolbox.Models.Intern.ArgusXt.DistributionQuality QualityOfNearestReference { get; }

        /// <summary>
        /// Stored as a SpreadingReferenceType. A caller holding a QualitySource goes through the
        /// second constructor, which converts it first.
        /// </summary>
        public SpreadingReferenceType TypeOfNearestReference { get; }

        public AnomalyDetectionSpreadingTableMessage(
            float normThrowingWidthSkTramP4,
            float normThrowingAngleSkTramP4,
            float normThrowWidthSkTramP4AngleEq,
            bool anomalyInReferences,
            float distanceToNearestReference,
            SpreaderToolbox.Models.Intern.ArgusXt.DistributionQuality qualityOfNearestReference,
            SpreadingReferenceType typeOfNearestReference
            ) : base()
        {
            NormThrowingWidthSkTramP4 = normThrowingWidthSkTramP4;
            NormThrowingAngleSkTramP4 = normThrowingAngleSkTramP4;
            NormThrowWidthSkTramP4AngleEq = normThrowWidthSkTramP4AngleEq;
            AnomalyInReferences = anomalyInReferences;
            DistanceToNearestReference = distanceToNearestReference;
            QualityOfNearestReference = qualityOfNearestReference;
            TypeOfNearestReference = typeOfNearestReference;
        }

        /// <summary>
        /// Overload for callers that hold a QualitySource instead of a SpreadingReferenceType. It
        /// converts the last argument with ToSpreadingReferenceType and then chains to the first
        /// constructor, so both paths end in the same state.
        /// </summary>
        public AnomalyDetectionSpreadingTableMessage(
            float normThrowingWidthSkTramP4,
            float normThrowingAngleSkTramP4,
            float normThrowWidthSkTramP4AngleEq,
            bool anomalyInReferences,
            float distanceToNearestReference,
            SpreaderToolbox.Models.Intern.ArgusXt.DistributionQuality qualityOfNearestReference,
            SpreaderToolbox.Models.Intern.ArgusXt.QualitySource typeOfNearestReference
            ) : this(
                normThrowingWidthSkTramP4,
                normThrowingAngleSkTramP4,
                normThrowWidthSkTramP4AngleEq,
                anomalyInReferences,
                distanceToNearestReference,
                qualityOfNearestReference,
                typeOfNearestReference.ToSpreadingReferenceType())
        {
        }

        /// <summary>
        /// Pairs every property with its descriptor and the not-available fallback. A new property
        /// is only sent if it gets its own Append call here as well as an assignment in the
        /// constructor.
        /// </summary>
        protected override void Fill(MessagePayloadBuilder payload)
        {
            payload
                .AppendValueOrFallback(NormThrowingWidthSkTramP4, SpreaderDescriptor.NormThrowingWidthSkTramP4, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(NormThrowingAngleSkTramP4, SpreaderDescriptor.NormThrowingAngleSkTramP4, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(NormThrowWidthSkTramP4AngleEq, SpreaderDescriptor.NormThrowWidthSkTramP4AngleEq, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(AnomalyInReferences, SpreaderDescriptor.AnomalyInReferences, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(DistanceToNearestReference, SpreaderDescriptor.DistanceToNearestReference, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(QualityOfNearestReference, SpreaderDescriptor.QualityOfNearestReference, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(TypeOfNearestReference, SpreaderDescriptor.TypeOfNearestReference, FallbackValue.UsedIfNoValuePresent)
                ;
        }
    }
}
