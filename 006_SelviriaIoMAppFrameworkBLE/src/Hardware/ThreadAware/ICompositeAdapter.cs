using Plugin.BLE.Abstractions.Contracts;

namespace Selviria.IoM.AppFramework.BLE.Hardware.ThreadAware;

/// <summary>
/// Decorates the adapter to enable functionality which is necessary for concurrent communication with sub-processes which operate in a blocking manner
/// <para>
/// This adapter provides a composite interface, where each method will be executed within the same execution context on runtime. Each call, even the asynchronous once, are
/// executed in a thread of the private task scheduler. The underlying adapter is wrapped into this composite adapter. Therefore all wrapped devices accessible
/// via services provided by the adapter are wrapped using the same execution context (default task scheduler underlying the <see cref="UnderlyingAdapter" />
/// </para>
/// </summary>
public interface ICompositeAdapter
{
    /// <summary>
    /// The adapter that is wrapped; calls on it bypass the private scheduler.
    /// </summary>
    public IAdapter UnderlyingAdapter { get; }
    /// <summary>
    /// The returned device runs on the same private scheduler as the adapter.
    /// </summary>
    public IDevice Wrap( IDevice device );
}
