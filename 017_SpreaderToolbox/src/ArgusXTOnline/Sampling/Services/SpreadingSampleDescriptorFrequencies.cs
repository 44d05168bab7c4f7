/*
 * Defines the fixed descriptor sets that SpreadingSampleSource loads into its checklist. There are
 * seventeen frequent ones: speeds, shutter and delivery positions, throw angles and distances, and
 * ArgusXT automation flags and offsets. There are three infrequent ones: working width, spreading
 * disc and nominal disc speed. Each frequent descriptor must arrive as a signal before a sample
 * can complete, while infrequent ones may instead be satisfied by a value the latest-value lookup
 * already holds.
 */
using System.Collections.Generic;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.Sampling.Services
{
    public class SpreadingSampleDescriptorFrequencies : ISampleDescriptorFrequencies
    {
        public IEnumerable<IDescriptor> Frequent { get; }
        public IEnumerable<IDescriptor> Infrequent { get; }

        public SpreadingSampleDescriptorFrequencies()
        {
            // Built once per instance, so every read of Frequent returns the same array; adding a
            // descriptor here makes each sample round wait for that signal too.
            Frequent = new IDescriptor[]
            {
                SpreaderDescriptor.MachineSpeed,
                SpreaderDescriptor.SpreaderDiscSpeedLeft,
                SpreaderDescriptor.SpreaderDiscSpeedRight,
                SpreaderDescriptor.ShutterPositionLeft,
                SpreaderDescriptor.ShutterPositionRight,
                SpreaderDescriptor.DeliverySystemPositionLeft,
                SpreaderDescriptor.DeliverySystemPositionRight,
                SpreaderDescriptor.ThrowingAngle50CorrectedLeft,
                SpreaderDescriptor.ThrowingAngle50CorrectedRight,
                SpreaderDescriptor.ThrowDistance50Left,
                SpreaderDescriptor.ThrowDistance50Right,
                SpreaderDescriptor.ArgusXTAutoControlLeft,
                SpreaderDescriptor.ArgusXTAutoControlRight,
                SpreaderDescriptor.ArgusXTAutoOpt,
                SpreaderDescriptor.WindControlAutoOpt,
                SpreaderDescriptor.ArgusXTOffsetThrowDir,
                SpreaderDescriptor.ArgusXTOffsetDiscSpeed
            };
            Infrequent = new IDescriptor[]
            {
                SpreaderDescriptor.WorkingWidth,
                SpreaderDescriptor.SpreadingDisc,
                SpreaderDescriptor.SpreadDiscNominalSpeed
            };
        }
    }
}
