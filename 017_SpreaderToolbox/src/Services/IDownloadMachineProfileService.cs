/*
 * Contract for downloading a machine profile by MachineNumber, raising progress through an event
 * and returning a bool.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SpreaderToolbox.Synchronization.Entities;

namespace SpreaderToolbox.Services
{
    public interface IDownloadMachineProfileService
    {
        event EventHandler<DownloadProgressEventArgs> DownloadProgress;

        /// <summary>
        /// The default token is CancellationToken.None, which never cancels.
        /// </summary>
        Task<bool> DownloadMachineProfile(MachineNumber machineNumber, CancellationToken cancellationToken = default);
    }
}
