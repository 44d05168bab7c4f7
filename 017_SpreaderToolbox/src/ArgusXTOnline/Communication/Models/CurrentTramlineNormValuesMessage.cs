/*
 * Reports the current tramline as one debug message: its norm throwing width and angle, the length
 * of the norm tramline array, and how long the tramline has lasted. Fill maps the two norm values
 * onto the Tram0 descriptors and sends the duration as whole seconds.
 */
using System;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Description.ValidityTables;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Models
{
    public class CurrentTramlineNormValuesMessage : BaseOutgoingMessage, IDebugMessage
    {
        public float NormThrowingWidthSk { get; }

        public float NormThrowingAngleSk { get; }

        public ushort LengthOfNormTramArray { get; }

        public TimeSpan LengthOfCurrentTramline { get; }

        public CurrentTramlineNormValuesMessage(float normThrowingWidthSk, float normThrowingAngleSk, ushort lengthOfNormTramArray, TimeSpan lengthOfCurrentTramline) : base()
        {
            NormThrowingWidthSk = normThrowingWidthSk;
            NormThrowingAngleSk = normThrowingAngleSk;
            LengthOfNormTramArray = lengthOfNormTramArray;
            LengthOfCurrentTramline = lengthOfCurrentTramline;
        }

        protected override void Fill(MessagePayloadBuilder payload)
        {
            // TotalSeconds is cast to ushort, which drops the fraction (90.7 s is sent as 90) and
            // caps the field at 65535 seconds. Longer durations do not fit.
            payload
                .AppendValueOrFallback(NormThrowingWidthSk, SpreaderDescriptor.NormThrowingWidthSkTram0, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(NormThrowingAngleSk, SpreaderDescriptor.NormThrowingAngleSkTram0, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback(LengthOfNormTramArray, SpreaderDescriptor.LengthOfNormTramArray, FallbackValue.UsedIfNoValuePresent)
                .AppendValueOrFallback((ushort)LengthOfCurrentTramline.TotalSeconds, SpreaderDescriptor.LengthOfCurrentTramlineInSeconds, FallbackValue.UsedIfNoValuePresent);
        }
    }
}
