/*
 * Acts as the server side's status provider. It keeps a server info record whose data status and
 * last-connectivity time are replaced rather than mutated. ApproveAndTransmitData announces new or
 * updated data and, if a client info exists, waits until that client reports
 * READY_FOR_TRANSMISSION. It then runs the caller's callback and resets the status to no data.
 * Waiting registers a TaskCompletionSource under a lock, and OnClientInfoChanged completes every
 * registered waiter on each client info change, after which readiness is checked again. Dispose
 * unsubscribes from the event and cancels any waiters still pending.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Timers;
using Selviria.IoM.ProductDatabase.Participants;
using static Selviria.IoM.ProductDatabase.Protocol.DataAvailabilityStatus;

namespace Selviria.IoM.ProductDatabase
{
    public sealed class DefaultServer : SafeDisposable, IInfoProvider<IServerInfo>
    {
        private readonly IParticipantInfoService participantInfoService;
        private readonly ITimeSource timeSource;
        private readonly object lck = new object();
        private readonly List<IConnectivityInfo> connectivityInfos = new List<IConnectivityInfo>();
        /// <summary>
        /// One-shot waiters. The next client info change completes and removes each of them, and
        /// lck guards the list because the event may arrive on another thread.
        /// </summary>
        private readonly List<TaskCompletionSource<bool>> waitingForClientInfoChange = new List<TaskCompletionSource<bool>>();
        /// <summary>
        /// Replaced through with-expressions, so a value already returned by ProvideInfo keeps the
        /// values it had when returned.
        /// </summary>
        private ServerInfo info;

        public DefaultServer(Protocol.ServerType type, IParticipantInfoService participantInfoService, ITimeSource timeSource)
        {
            this.participantInfoService = participantInfoService;
            this.timeSource = timeSource;

            // Starts with no data available and no connectivity time recorded.
            info = new ServerInfo(type, Protocol.DataAvailabilityStatus.NO_DATA_AVAILABLE, null);
            // Stays subscribed until Dispose removes this handler.
            participantInfoService.ClientInfoChanged += OnClientInfoChanged;
        }

        public async Task ApproveAndTransmitData(Protocol.DataAvailabilityStatus dataAvailability, Func<CancellationToken, Task> callback, CancellationToken cancellationToken = default)
        {
            // Only these two statuses announce data. Anything else, including NO_DATA_AVAILABLE,
            // is rejected before the status changes.
            if (dataAvailability != NEW_DATA_AVAILABLE && dataAvailability != UPDATED_DATA_AVAILABLE)
            {
                throw new ArgumentException("Wrong dataAvailability value given: Pass either NEW_DATA_AVAILABLE or UPDATED_DATA_AVAILABLE", nameof(dataAvailability));
            }

            try
            {
                // Set before waiting, so ProvideInfo reports the pending data while the client is
                // not yet ready.
                info = info with { DataStatus = dataAvailability };
                await WaitForReadyForTransmission(cancellationToken).ConfigureAwait(false);

                await callback(cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // Runs on success, on a failing callback and on cancellation alike.
                info = info with { DataStatus = Protocol.DataAvailabilityStatus.NO_DATA_AVAILABLE };
            }
        }

        public void InformConnectivity()
            => info = info with { LastConnectivityAt = timeSource.UtcNow };

        public IServerInfo ProvideInfo()
        {
            // While any registered entry is connected, each query stamps the current time. With
            // none connected, the last recorded time is returned unchanged.
            if (connectivityInfos.Any(c => c.IsConnected))
            {
                InformConnectivity();
            }

            return info;
        }

        public void Add(IConnectivityInfo connectivityInfo)
        {
            connectivityInfos.Add(connectivityInfo);

            if (connectivityInfo.IsConnected)
            {
                InformConnectivity();
            }
        }

        public void Remove(IConnectivityInfo connectivityInfo)
            => connectivityInfos.Remove(connectivityInfo);

        private bool IsClientInfoAvailable
            => participantInfoService.ClientInfo != null;

        private bool IsClientReadyForTransmission
            => participantInfoService.ClientInfo is var c && c != null && c.Status == Protocol.ClientStatus.READY_FOR_TRANSMISSION;

        private async Task WaitForReadyForTransmission(CancellationToken cancellationToken = default)
        {
            // With no client info received yet, the transmission proceeds at once.
            if (IsClientInfoAvailable)
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    // The waiter is registered before readiness is checked, so a change arriving
                    // between the check and the await still completes it.
                    var change = ClientInfoChange(cancellationToken);
                    if (IsClientReadyForTransmission)
                    {
                        break;
                    }

                    await change.ConfigureAwait(false);
                }

                // Covers the loop ending because the token was cancelled before another wait
                // started.
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        private Task ClientInfoChange(CancellationToken cancellationToken = default)
        {
            // Asynchronous continuations keep awaiting code from running inline inside
            // OnClientInfoChanged's completion loop.
            var change = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            _ = cancellationToken.Register(() => change.TrySetCanceled(cancellationToken));

            lock (lck)
            {
                waitingForClientInfoChange.Add(change);
            }

            return change.Task;
        }

        private void OnClientInfoChanged(object sender, ParticipantInfoChangedEventArgs<IClientInfo> e)
        {
            TaskCompletionSource<bool>[] toNotify;

            lock (lck)
            {
                // Snapshot and clear under the lock, then complete outside it. A waiter added
                // after this point waits for the following change.
                toNotify = waitingForClientInfoChange.ToArray();
                waitingForClientInfoChange.Clear();
            }

            foreach (var change in toNotify)
            {
                _ = change.TrySetResult(true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing first stops further events from reaching this instance. Pending waits
            // then end as cancelled.
            participantInfoService.ClientInfoChanged -= OnClientInfoChanged;

            TaskCompletionSource<bool>[] toCancel;
            lock (lck)
            {
                toCancel = waitingForClientInfoChange.ToArray();
                waitingForClientInfoChange.Clear();
            }

            foreach (var change in toCancel)
            {
                _ = change.TrySetCanceled();
            }
        }
    }
}
