using System.Threading.Tasks.Dataflow;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;

namespace SpreaderToolbox.ArgusXTOnline.Dataflow;

/// <summary>
///     Provides the input and output buffer of a sub-section of a Dataflow network.
/// </summary>
public class DataflowPorts
{
    /// <summary>
    ///     Constructs an instance of type <see cref="DataflowPorts" />.
    /// </summary>
    /// <param name="inputBuffer">
    ///     The input buffer (source block) of the sub-section.
    /// </param>
    /// <param name="endBlock">
    ///     The end block (target block) of the sub-section.
    /// </param>
    public DataflowPorts(
        ISourceBlock<SignalEventArgs> inputBuffer,
        ITargetBlock<AnomalyEventArgs> endBlock
    )
    {
        // Both blocks are stored as given, with no null check, so a null only shows up when a
        // caller uses the property.
        InputBuffer = inputBuffer;
        // The two ends differ in type: signals leave the input buffer, and anomalies go into the
        // end block.
        EndBlock = endBlock;
    }

    /// <summary>
    ///     The input buffer of the <see cref="DataflowPorts" />.
    /// </summary>
    public ISourceBlock<SignalEventArgs> InputBuffer { get; }

    /// <summary>
    ///     The end block of the <see cref="DataflowPorts" />.
    /// </summary>
    public ITargetBlock<AnomalyEventArgs> EndBlock { get; }
}
