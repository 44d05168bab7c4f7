/*
 * These types make up the machine-mode stage of the dataflow. The service turns both transient
 * mode events and active-diary events into MachineModeEventArgs, can also receive them, and
 * exposes the current mode. The repository sinks the same two inputs and enumerates
 * StatefulSamples.
 */
using System.Collections.Generic;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.Dataflow;

namespace SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Services
{
    public interface IMachineModeService : IReceiver<MachineModeEventArgs>, ITransform<TransientMachineModeEventArgs, MachineModeEventArgs>, ITransform<ActiveDiaryEventArgs, MachineModeEventArgs>
    {
        MachineWorkingMode Current { get; }
    }
    
    public interface IStatefulSampleRepository : IEnumerable<StatefulSample>, ISink<TransientMachineModeEventArgs>, ISink<ActiveDiaryEventArgs>
    {
        /// <summary>
        /// The new modifier hides the inherited generic GetEnumerator; one public method with this
        /// signature satisfies both declarations.
        /// </summary>
        new IEnumerator<StatefulSample> GetEnumerator();
    }
}
