using Refit;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Data;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Definitions;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.SelmeRoApi;

/// <summary>
/// Asks the backend which diary is active on a machine.
/// </summary>
public sealed class SelmeRoApiActiveDiaryRepository : IActiveDiaryRepository
{
    private readonly ISelmeRoApi api;

    public SelmeRoApiActiveDiaryRepository(IApiFactory apiFactory) => api = apiFactory.Create<ISelmeRoApi>();

    /// <summary>
    /// Null when the machine has no active diary (the backend answers 404).
    /// </summary>
    public async Task<ActiveDiaryState> ForMachine(MachineNumber machineNumber, CancellationToken cancellationToken = default)
    {
        try
        {
            return await api.GetActiveDiary(machineNumber, cancellationToken).ConfigureAwait(false);
        }
        catch (ApiException e) when (e.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return null!;
        }
    }
}
