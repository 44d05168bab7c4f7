using System;
using System.Threading;
using System.Threading.Tasks;
using SpreaderToolbox.Spreading.Models;

namespace SpreaderToolbox.Spreading
{
    /// <summary>
    /// Manages the to-be-spread-diary used in the 
    /// <see cref="SpreaderToolbox.Pages.ReadyToSpreadPage"/> and
    /// the <see cref="SpreaderToolbox.ViewModels.Pages.ReadyToSpreadPageViewModel"/> 
    /// </summary>
    public interface IActiveDiaryService
    {
        /// <summary>
        /// Raised when the active diary changed, e.g. locked.
        /// </summary>
        Action ActiveDiaryChanged { get; set; }

        /// <summary>
        /// Contains the actual to-be-spread diary, if the application's user is actively trying to
        /// set a diary to be spread or already has done so.
        /// </summary>
        ActiveDiaryModel ActiveDiary { get; }

        /// <summary>
        /// Sets provided diaryId as the then then diary manipulation service will work with.
        /// </summary>
        /// <param name="machineNumber">The machine's unique machine number.</param>
        /// <param name="diaryId">The diary's unique identifier.</param>
        /// <param name="cancellationToken">An optional token to be ignored if operations are no longer necessary.</param>
        Task<CurrentSpreadProcessChange> SetActiveDiary(string machineNumber, string diaryId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Updates the current diary in motion of the machine identified by the provided machine number
        /// so it can be used as <see cref="ActiveDiary"/> if it hasn't been set before.
        /// </summary>
        /// <param name="machineNumber">The machine's unique machine number.</param>
        /// <param name="cancellationToken">An optional token to be ignored if operations are no longer necessary.</param>
        Task UpdateCurrentDiary(string machineNumber, CancellationToken cancellationToken = default);
    }
}
