/*
 * Tracks one peripheral's target connection state and drives it toward connected. Connect steps
 * through states, with each transition returning the next one. UpdateTarget records every step,
 * disposing the old state and raising TargetChanged. Reconnect reuses Connect unless a user
 * disconnect has cleared autoReconnect.
 */
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;
using Plugin.BLE.Abstractions.Contracts;

namespace Selviria.IoM.AppFramework.BLE.Connection;

public sealed class ConnectionStateEventArgs : EventArgs
{
    public IConnectionState ConnectionState { get; }

    public ConnectionStateEventArgs(IConnectionState connectionState)
    {
        ConnectionState = connectionState;
    }
}

internal sealed class ConnectionReference : IConnectionReference
{
    private readonly ILogger<ConnectionReference> logger;

    /// <summary>
    /// Cleared only on entering a disconnected state with BY_USER options; any other disconnected
    /// state, including one with null options, sets it back to true.
    /// </summary>
    private bool autoReconnect = true;

    internal ConnectionReference(IBlePeripheral peripheral, IConnectionState initialState, ILoggerFactory loggerFactory)
    {
        Peripheral = peripheral;
        Target = initialState;
        logger = loggerFactory.CreateLogger<ConnectionReference>(this);
    }

    public event EventHandler<ConnectionStateEventArgs>? TargetChanged;

    public Guid Id => Peripheral.Id;

    public IBlePeripheral Peripheral { get; }

    public IConnectionState Target { get; private set; }

    void IConnectionReference.UpdateTarget(IConnectionState connectionState)
        => UpdateTarget(connectionState);

    private void UpdateTarget(IConnectionState connectionState)
    {
        // An equal state is a no-op: no disposal, no event, no flag change.
        if(Target.Equals(connectionState))
        {
            return;
        }

        (Target as IDisposable)?.Dispose();

        Target = connectionState;

        if(Target is IDisconnected disconnected)
        {
            autoReconnect = disconnected.TransitionOptions != ConnectTransitionOptions.BY_USER;
        }

        TargetChanged?.Invoke(this, new ConnectionStateEventArgs(connectionState));
        logger.LogTrace("Updated reference with id {id} to state {targetType}", Id, Target.GetType().Name);
    }

    /// <summary>
    /// Tests IConnected before IConnecting, IDisconnecting and IDisconnected; a missing handler or
    /// an unmatched state yields a completed task, so the result can always be awaited.
    /// </summary>
    public Task For(Func<IDisconnected, Task>? disconnected = null, 
                    Func<IConnecting, Task>? connecting = null, 
                    Func<IConnected, Task>? connected = null,
                    Func<IDisconnecting, Task>? disconnecting = null)
        => Target switch
           {
               IConnected con => connected?.Invoke(con),
               IConnecting con => connecting?.Invoke(con),
               IDisconnecting con => disconnecting?.Invoke(con),
               IDisconnected con => disconnected?.Invoke(con),
               _ => Task.CompletedTask
           } ?? Task.CompletedTask;

    public bool IsFor(IDevice device)
        => Id == device.Id;

    public bool IsFor(IBlePeripheral peripheral)
        => Id == peripheral.Id;

    async Task<IConnectionReference> IConnectionReference.Reconnect(CancellationToken cancellationToken)
    {
        // After a user disconnect nothing happens, and the reference is returned as it is.
        if(!autoReconnect)
        {
            logger.LogTrace("autoReconnect is false. Will not reconnect!");
            return this;
        }

        // A pending connect attempt is aborted with AUTO_RECONNECT before the loop restarts from
        // the current Target.
        if(Target is IConnecting con)
        {
            await con.Abort(ConnectTransitionOptions.AUTO_RECONNECT).ConfigureAwait(false);
        }

        return await Connect(ConnectTransitionOptions.AUTO_RECONNECT, cancellationToken).ConfigureAwait(false);
    }

    Task<IConnectionReference> IConnectionReference.Connect(ConnectTransitionOptions connectTransitionOptions, CancellationToken cancellationToken)
        => Connect(connectTransitionOptions, cancellationToken);

    private async Task<IConnectionReference> Connect(ConnectTransitionOptions connectTransitionOptions, CancellationToken cancellationToken)
    {
        var conState = Target;
        // Loops until Target is connected or the token is cancelled. For example, if Connect on
        // the disconnected state yields a connecting state whose WaitForConnected yields a
        // connected one, two passes run and both states are recorded. A disconnecting state is
        // waited out first, and the next pass connects from the state it returned.
        while(!cancellationToken.IsCancellationRequested && conState is not IConnected)
        {
            conState = conState switch
            {
                IDisconnected disc => await disc.Connect(connectTransitionOptions, cancellationToken).ConfigureAwait(false),
                IConnecting con => await con.WaitForConnected(cancellationToken).ConfigureAwait(false),
                IDisconnecting con => await con.WaitForDisconnected(cancellationToken).ConfigureAwait(false),
                _ => conState
            };

            UpdateTarget(conState);
        }

        return this;
    }
}
