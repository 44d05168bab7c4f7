/*
 * The alive-status contract: call Start first, then use Add and Remove to change the machine
 * numbers, and use IsAlive to read cached state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.MQTT.AppState
{
    public interface IApplicationAliveStatusService : IDisposable
    {
        Task Start(
            string appIdentifier,
            IReadOnlyList<string> machineNumbers,
            TimeSpan? isAliveTimeSpan = null,
            bool sendAliveMessage = true);

        Task Add(string machineNumber);

        Task Remove(string machineNumber);

        bool IsAlive(string machineNumber, string appIdentifier);

        /// <summary>
        /// Asks the app over MQTT and completes when its state arrives or the token is cancelled.
        /// </summary>
        Task<bool> RequestIsAliveStatus(
            string machineNumber,
            string appIdentifier,
            CancellationToken cancellationToken);
    }
}
