/*
 * Two-way channel: incoming items are observed through Input and outgoing ones written to Output,
 * with a Completion task and asynchronous disposal.
 */
using System.Threading.Channels;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Driver;

public interface IDataChannel< T > : IAsyncDisposable
{
    public Task Completion { get; }
    public IObservable< T > Input { get; }
    public ChannelWriter< T > Output { get; }
}
