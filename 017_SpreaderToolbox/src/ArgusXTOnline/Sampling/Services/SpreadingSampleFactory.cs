using System;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.Sampling.Services
{
    /// <summary>
    /// Builds a sample from the latest known value of each reading.
    /// </summary>
    public class SpreadingSampleFactory : ISpreadingSampleFactory
    {
        public SpreadingSample BuildSampleFrom(ILatestValueLookup latestValueLookup)
        {
            // Wind speed and direction are read even though the checklist does not track them.
            // They fall back to zero when no value is known yet.
            return new SpreadingSample(
                machineSpeed: Read(SpreaderDescriptor.MachineSpeed),
                windSpeed: Read(SpreaderDescriptor.WindSpeed),
                windDirection: Read(SpreaderDescriptor.WindDirection),
                speedDiscLeft: Read(SpreaderDescriptor.SpreaderDiscSpeedLeft),
                speedDiscRight: Read(SpreaderDescriptor.SpreaderDiscSpeedRight),
                shutterPositionLeft: Read(SpreaderDescriptor.ShutterPositionLeft),
                shutterPositionRight: Read(SpreaderDescriptor.ShutterPositionRight),
                workingWidth: Read(SpreaderDescriptor.WorkingWidth),
                nominalSpeedLiveValue: Read(SpreaderDescriptor.SpreadingDisc).ToDiscValue(),
                nominalSpeed: Read(SpreaderDescriptor.SpreadDiscNominalSpeed),
                discPosSingleL: Read(SpreaderDescriptor.DeliverySystemPositionLeft),
                discPosSingleR: Read(SpreaderDescriptor.DeliverySystemPositionRight),
                autoThrowingAngleCorrectionR50Left: Read(SpreaderDescriptor.ThrowingAngle50CorrectedLeft),
                autoThrowingAngleCorrectionR50Right: Read(SpreaderDescriptor.ThrowingAngle50CorrectedRight),
                throwDistanceR50Left: Read(SpreaderDescriptor.ThrowDistance50Left),
                throwDistanceR50Right: Read(SpreaderDescriptor.ThrowDistance50Right),
                autoControlActiveLeft: Read(SpreaderDescriptor.ArgusXTAutoControlLeft),
                autoControlActiveRight: Read(SpreaderDescriptor.ArgusXTAutoControlRight),
                autoControl: Read(SpreaderDescriptor.ArgusXTAutoOpt),
                autoWindControl: Read(SpreaderDescriptor.WindControlAutoOpt),
                offsetThrowDirAuto: Read(SpreaderDescriptor.ArgusXTOffsetThrowDir),
                offsetDiscSpeedAuto: Read(SpreaderDescriptor.ArgusXTOffsetDiscSpeed),
                receivedAt: DateTimeOffset.Now);

            // A reading with no known value becomes default(T). Zero or false therefore also
            // stands for "unknown".
            T Read<T>(IDescriptor<T> descriptor) where T : struct
            {
                return latestValueLookup.Get(descriptor)?.Value ?? default;
            }
        }
    }
}
