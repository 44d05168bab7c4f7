/*
 * Builds a SpreadingSample snapshot by reading the newest stored value of each spreader descriptor
 * from an ILatestValueLookup. SpreadingSampleSource calls it once its checklist is complete, so
 * the fields hold whatever the lookup contains at that moment rather than the signals that
 * completed the round. A descriptor with no stored value becomes its type's default instead of
 * failing.
 */
using System;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.Sampling.Services
{
    public class SpreadingSampleFactory : ISpreadingSampleFactory
    {
        public SpreadingSample BuildSampleFrom(ILatestValueLookup latestValueLookup)
        {
            // Named arguments fix which descriptor feeds which field; wind speed and direction are
            // read here although they appear in neither frequency list, so they carry the lookup's
            // last value or the default. receivedAt is the local clock at build time, not the time
            // of any signal.
            return new SpreadingSample(
                machineSpeed: Read(SpreaderDescriptor.MachineSpeed),
                windSpeed: Read(SpreaderDescriptor.WindSpeed),
                windDirection: Read(SpreaderDescriptor.WindDirection),
                spreaderDiscSpeedLeft: Read(SpreaderDescriptor.SpreaderDiscSpeedLeft),
                spreaderDiscSpeedRight: Read(SpreaderDescriptor.SpreaderDiscSpeedRight),
                shutterPositionLeft: Read(SpreaderDescriptor.ShutterPositionLeft),
                shutterPositionRight: Read(SpreaderDescriptor.ShutterPositionRight),
                workingWidth: Read(SpreaderDescriptor.WorkingWidth),
                spreadingDisc: Read(SpreaderDescriptor.SpreadingDisc).ToDiscValue(),
                spreadDiscNominalSpeed: Read(SpreaderDescriptor.SpreadDiscNominalSpeed),
                deliverySystemPositionLeft: Read(SpreaderDescriptor.DeliverySystemPositionLeft),
                deliverySystemPositionRight: Read(SpreaderDescriptor.DeliverySystemPositionRight),
                throwingAngle50CorrectedLeft: Read(SpreaderDescriptor.ThrowingAngle50CorrectedLeft),
                throwingAngle50CorrectedRight: Read(SpreaderDescriptor.ThrowingAngle50CorrectedRight),
                throwDistance50Left: Read(SpreaderDescriptor.ThrowDistance50Left),
                throwDistance50Right: Read(SpreaderDescriptor.ThrowDistance50Right),
                argusXTAutoControlLeft: Read(SpreaderDescriptor.ArgusXTAutoControlLeft),
                argusXTAutoControlRight: Read(SpreaderDescriptor.ArgusXTAutoControlRight),
                argusXTAutoOpt: Read(SpreaderDescriptor.ArgusXTAutoOpt),
                windControlAutoOpt: Read(SpreaderDescriptor.WindControlAutoOpt),
                argusXTOffsetThrowDir: Read(SpreaderDescriptor.ArgusXTOffsetThrowDir),
                argusXTOffsetDiscSpeed: Read(SpreaderDescriptor.ArgusXTOffsetDiscSpeed),
                receivedAt: DateTimeOffset.Now);

            // Local function capturing latestValueLookup; the struct constraint lets a missing
            // entry fall back to default(T) rather than to null.
            T Read<T>(IDescriptor<T> descriptor) where T : struct
            {
                // If Get returns null, ?.Value is null and ?? default yields default(T), e.g. 0
                // for a number or false for a bool, which cannot be told apart from a real reading
                // of that value.
                return latestValueLookup.Get(descriptor)?.Value ?? default;
            }
        }
    }
}
