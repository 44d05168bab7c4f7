using System.Collections.Concurrent;
using DalroDex;
using ValreZo;

namespace RalroRex.Tests;

/// <summary>
/// One CAN bus in memory: every frame sent is delivered, in order and on a receive thread of its
/// own, to every handler, the sender's included.
/// </summary>
internal sealed class InMemoryCanClient : ICanClient, IDisposable
{
    private readonly BlockingCollection<CanMessage> frames = new();

    public InMemoryCanClient()
    {
        new Thread(() =>
        {
            foreach (var frame in frames.GetConsumingEnumerable())
                CanMsgReceived?.Invoke(this, new CanMsgRecvEventArgs(frame));
        }) { IsBackground = true }.Start();
    }

    public event EventHandler<CanMsgRecvEventArgs> CanMsgReceived;

    public List<CanMessage> Sent { get; } = new();

    public bool VerboseLogging { get; set; }

    public INIT_RESULT Init() => INIT_RESULT.OK;

    public void Deinit() { }

    public bool SetInterFrameDelay(uint delayInMs) => true;

    public bool SendMsg(uint extId, byte[] data, MessageProcessingPriority messageProcessingPriority) =>
        SendMsg(new CanMessage { Identifier = extId, Data = data, Is29BitIdentifier = true, ProcessingPriority = messageProcessingPriority });

    /// <summary>A bus shut down takes no more frames (a client's timers may still send after its test has ended).</summary>
    public bool SendMsg(CanMessage msg)
    {
        lock (Sent)
        {
            if (frames.IsAddingCompleted)
                return false;
            Sent.Add(msg);
            frames.Add(msg);
        }
        return true;
    }

    public void Dispose()
    {
        lock (Sent) frames.CompleteAdding();
    }
}
