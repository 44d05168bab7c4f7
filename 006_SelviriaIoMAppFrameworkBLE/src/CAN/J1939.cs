/*
 * Adapts a J1939 transport-protocol client, built over raw CAN from the injected configuration, to
 * IJ1939 and to connection-state callbacks. Properties, PGN filter registration and
 * Subscribe/Unsubscribe pass straight through to that client, and its address and receive events
 * are raised again as this object's events. Write turns the client's one-way send and its later
 * sent notification into a Task<bool>, pairing the two through activeWrites, which is keyed by
 * message hash code. A new connection triggers Subscribe and a lost one clears the client's
 * transport-protocol connections. Dispose unsubscribes before tearing the client down.
 */
extern alias OldRalroRex;
using System.Collections.Concurrent;
using DalroDex;
using RalroRex;
using RalroRex.TransportProtocol;
using Selviria.IoM.AppFramework.BLE.Configuration;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.Messaging;

namespace Selviria.IoM.AppFramework.BLE.CAN;

/// <summary>
/// <inheritdoc cref="IJ1939"></inheritdoc>
/// </summary>
internal sealed class J1939 : ConnectionObserver, IJ1939
{
    /// <summary>
    /// Pending writes keyed by message hash code; an entry lives from Write until the client
    /// reports that message as sent or SendMessage throws.
    /// </summary>
    private readonly ConcurrentDictionary< int, TaskCompletionSource< bool > > activeWrites = new();
    private readonly ConnectionObservable connectionObserver;
    private OldRalroRex::RalroRex.TransportProtocol.J1939TransportProtocolClient j1939Client;

    public J1939(
        IRawCan                        rawCan,
        IConfigurationCollection       configCollection,
        IConnectionReferenceRepository connections,
        IJ1939ClientConfiguration      clientConfiguration )
    {
        if (rawCan is null) throw new ArgumentNullException( nameof( rawCan ) );
        if (configCollection is null) throw new ArgumentNullException( nameof( configCollection ) );

        IJ1939ConfigurationSection config = configCollection.GetSection< IJ1939ConfigurationSection >();
        // The name's ArbitraryAddressCapable flag comes from the J1939 configuration section,
        // while the name itself and the address come from clientConfiguration.
        J1939Client                client = new( new J1939Name( clientConfiguration.Name ) { ArbitraryAddressCapable = config.ArbitraryAddressCapable }, clientConfiguration.Address, rawCan );
        // Both per-CTS packet counts also come from the J1939 configuration section and are handed
        // to the transport-protocol client unchanged.
        j1939Client = new OldRalroRex::RalroRex.TransportProtocol.J1939TransportProtocolClient( client ) { AcceptedPacketCountPerCts = config.AcceptedPacketCountPerCts, MaxPacketCountPerCts = config.MaxPacketCountPerCts };

        // Handlers are attached before connectionObserver is created at the end, so the client is
        // fully set up before any connection callback can use it.
        j1939Client.J1939MsgRcv               += J1939ClientJ1939MsgRcv;
        j1939Client.J1939MsgSent              += J1939ClientJ1939MsgSent;
        j1939Client.AddressChanged            += J1939ClientAddressChanged;
        j1939Client.AddressClaimDone          += J1939ClientAddressClaimDone;
        j1939Client.GetRequestForAddressClaim += J1939ClientGetRequestForAddressClaim;

        connectionObserver = new ConnectionObservable( connections, this );
    }

    public event EventHandler< NameAddressEventArgs >?     AddressChanged;
    public event EventHandler< AddressClaimDoneEventArgs >? AddressClaimDone;
    public event EventHandler< AddressEventArgs >?          GetRequestForAddressClaim;
    public event EventHandler< MessageEventArgs< J1939Message > >? Received;

    /// <summary>
    /// Explicit implementation: Address and Name are reachable only through an IJ1939 reference,
    /// and their setters are internal to this assembly.
    /// </summary>
    byte IJ1939.                     Address             { get => j1939Client.Address; set => j1939Client.Address = value; }
    public IReadOnlyDictionary< J1939Name, byte >         BusClients         => j1939Client.BusClients;
    public bool                                           IsPgnFilterActivated { get => j1939Client.IsPgnFilterActivated; set => j1939Client.IsPgnFilterActivated = value; }
    J1939Name                                            IJ1939.Name                 { get => j1939Client.Name; set => j1939Client.Name = value; }
    public void RegisterPgnFilter( ushort pgn ) { j1939Client.RegisterPgnFilter( pgn ); }
    public void RegisterPgnFilter( ushort pgn, byte muxPos, byte muxVal ) { j1939Client.RegisterPgnFilter( pgn, muxPos, muxVal ); }
    public void Subscribe() { j1939Client.Subscribe(); }
    public void Unsubscribe() { j1939Client.Unsubscribe(); }
    public Task< bool > Write( J1939Message message, CancellationToken cancellationToken = default )
    {
        // Continuations run asynchronously so that awaiting code does not run inside the client's
        // sent callback, which is what completes this source.
        TaskCompletionSource< bool > taskCompleter = new( TaskCreationOptions.RunContinuationsAsynchronously );

        // Example: if a message with the same hash code is still pending, this call returns an
        // already completed false task and sends nothing.
        if (!activeWrites.TryAdd( message.GetHashCode(), taskCompleter ))
        {
            taskCompleter.SetResult( false );
            return taskCompleter.Task;
        }

        // A synchronous failure faults the task and removes the entry from activeWrites, so the
        // same message can be written again.
        try { j1939Client.SendMessage( message ); }
        catch ( Exception exception )
        {
            // This overload removes the entry only while it still maps to this same taskCompleter.
            activeWrites.TryRemove( new KeyValuePair< int, TaskCompletionSource< bool > >( message.GetHashCode(), taskCompleter ) );
            // TrySetException does not throw if the sent callback has already completed this task.
            taskCompleter.TrySetException( exception );
        }
        return taskCompleter.Task;
    }
    internal void ClearTpConnections() { j1939Client.DeleteAllConnections(); }
    public override void OnConnected( IConnectionReference reference, IConnected connected )
    {
        base.OnConnected( reference, connected );
        // The client subscribes each time a connection is established, after the base class has
        // handled the callback.
        Subscribe();
    }
    public override void OnDisconnected( IConnectionReference reference, IDisconnected disconnected )
    {
        base.OnDisconnected( reference, disconnected );
        // Drops every transport-protocol connection the client holds once the link is down.
        ClearTpConnections();
    }

    protected override void Dispose( bool disposing )
    {
        // Unsubscribe runs first, while the client is still usable; the client is disposed last,
        // after its handlers are detached.
        Unsubscribe();
        connectionObserver.Dispose();
        j1939Client.J1939MsgRcv    -= J1939ClientJ1939MsgRcv;
        j1939Client.AddressChanged -= J1939ClientAddressChanged;
        j1939Client.AddressClaimDone -= J1939ClientAddressClaimDone;
        j1939Client.Dispose();
    }

    private void J1939ClientAddressChanged( object? sender, NameAddressEventArgs eventArgs ) => AddressChanged?.Invoke( sender, eventArgs );

    private void J1939ClientAddressClaimDone( object? sender, AddressClaimDoneEventArgs eventArgs ) => AddressClaimDone?.Invoke( sender, eventArgs );

    private void J1939ClientGetRequestForAddressClaim( object? sender, AddressEventArgs eventArgs ) => GetRequestForAddressClaim?.Invoke( sender, eventArgs );

    /// <summary>
    /// Each received message is wrapped in a new MessageEventArgs before Received is raised.
    /// </summary>
    private void J1939ClientJ1939MsgRcv( object? sender, J1939Message message ) => Received?.Invoke( sender, new MessageEventArgs<J1939Message>( message ) );

    private void J1939ClientJ1939MsgSent( object? sender, J1939MessageSentEventArgs eventArgs )
    {
        // Sent reports with no pending entry, such as messages that did not go through Write, are
        // ignored.
        if (!activeWrites.TryRemove( eventArgs.Message.GetHashCode(), out TaskCompletionSource< bool >? taskCompleter )) return;
        // The task's result is the client's success flag, so a failed send completes with false
        // rather than with an exception.
        taskCompleter.SetResult( eventArgs.Successful );
    }
}
