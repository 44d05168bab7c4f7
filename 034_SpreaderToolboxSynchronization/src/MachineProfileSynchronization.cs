/*
 * Synchronizes one machine profile with the server. Perform wraps the work in a synchronization
 * flow, and the flow picks a retry policy from the group's state. The work loads the local profile
 * and sends it to the API with the preferred countries and the id and revision of each local
 * spread setting. The response then feeds two parallel branches: one downloads and imports a
 * database file, and the other hands the returned spread-setting package to a processor. Progress
 * is reported at 0.33 after the API call and at 0.66 once the download stream is open.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Profiling;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Dtos;
using SpreaderToolbox.Synchronization.Locking;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Processing;
using SpreaderToolbox.Synchronization.Remote;
using Polly;
using Polly.Registry;

namespace SpreaderToolbox.Synchronization {
    internal sealed class MachineProfileSynchronization : IMachineProfileSynchronization {
        private readonly ISynchronizationFlowFactory flowFactory;
        private readonly ICultureInfoService cultureInfoService;
        private readonly IDatabaseRegistry databaseRegistry;
        private readonly IProcessor<MachineProfileSynchronizationPackage> spreadSettingsProcessor;
        private readonly IProcessor<AppFilterElementSynchronizationPackage> appFilterElementProcessor;
        private readonly ISyncApi api;
        private readonly IAsyncPolicy initialPolicy;
        private readonly IAsyncPolicy updatePolicy;

        /// <summary>
        /// The API client and both policies are resolved once here and shared by every later
        /// Perform call.
        /// </summary>
        public MachineProfileSynchronization(ISynchronizationFlowFactory flowFactory, IApiFactory apiFactory, IReadOnlyPolicyRegistry<string> policyRegistry, ICultureInfoService cultureInfoService, IDatabaseRegistry databaseRegistry, IProcessor<MachineProfileSynchronizationPackage> spreadSettingsProcessor, IProcessor<AppFilterElementSynchronizationPackage> appFilterElementProcessor) {
            this.flowFactory = flowFactory;
            this.cultureInfoService = cultureInfoService;
            this.databaseRegistry = databaseRegistry;
            this.spreadSettingsProcessor = spreadSettingsProcessor;
            this.appFilterElementProcessor = appFilterElementProcessor;
            api = apiFactory.Create<ISyncApi>();
            initialPolicy = policyRegistry.Get<IAsyncPolicy>("SYNCHRONIZATION_INITIAL");
            updatePolicy = policyRegistry.Get<IAsyncPolicy>("SYNCHRONIZATION_UPDATING");
        }

        /// <summary>
        /// The content group is derived from the profile id, so each profile synchronizes under its
        /// own group, and the flow is disposed whether Execute completes or throws.
        /// </summary>
        public async Task Perform(IMutableContext context, string machineProfileId, CancellationToken cancellationToken = default) {
            var ownContentGroup = ContentGroup.GetMachineProfile(machineProfileId);
            var flow = await flowFactory.Create(context, ownContentGroup, SelectPolicy).ConfigureAwait(false);

            using (flow) {
                await flow.Execute(SynchronizeProfile, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Runs inside the flow: it reads the profile stored under the flow's own group and fails
        /// with ProcessingException when no record has that id, before any network call is made.
        /// </summary>
        private async Task SynchronizeProfile(ISynchronizationFlow flow, CancellationToken cancellationToken = default) {
            var profileId = ContentGroup.GetMachineProfileId(flow.ContentGroup);
            var profile = await databaseRegistry.GetOrOpenCollection<MachineProfile>(flow.ContentGroup).FindByIdAsync(profileId)
                .ConfigureAwait(false);

            if (profile is null) {
                throw new ProcessingException("Unable to find a machine profile instance for id " + profileId);
            }

            var countries = SyncApi.PrepareCountries(cultureInfoService.PreferredCountries);

            // Only id and revision are sent for each setting; if FindAllAsync yields null, the
            // list stays null and is passed to the DTO as such.
            List<DbRefLite>? dbRefSpreadSettings;
            using (flow.ProfilerStep?.Step("Preparing spread settings")) {
                var spreadSettings = await databaseRegistry.GetOrOpenCollection<SpreadSetting>(flow.ContentGroup).FindAllAsync().ConfigureAwait(false);
                dbRefSpreadSettings = spreadSettings?.Select(i => new DbRefLite {id = i.id, revision = i.revision}).ToList();
            }

            var dto = new MachineProfileDto(profile, countries, dbRefSpreadSettings);

            MachineProfileResponseDto machineProfileData;
            using (flow.ProfilerStep?.Step("Calling API")) {
                machineProfileData = await api.MachineProfileSync(dto, cancellationToken).ConfigureAwait(false);
            }

            // Checked before any member of the response is read, so a null reply surfaces as
            // ProcessingException rather than a NullReferenceException.
            ValidateResponse(machineProfileData);

            flow.ReportProgress(new PercentProgress(0.33f));

            // Both branches run concurrently and both must finish; if either fails, WhenAll
            // rethrows after both end, so the 0.66 report may come before or after the spread
            // settings are processed.
            await Task.WhenAll(
                LoadDatabase(machineProfileData.DbFileName, flow, cancellationToken),
                ProcessSpreadSettings(flow.ContentGroup, machineProfileData, flow)
            ).ConfigureAwait(false);
        }

        private async Task ProcessSpreadSettings(Identifiable ownContentGroup, MachineProfileResponseDto machineProfileData, ISynchronizationFlow flow) {
            using var profile = flow.ProfilerStep?.Step("Processing spread settings");
            var package = new MachineProfileSynchronizationPackage(ownContentGroup, machineProfileData.SpreadSettingSyncPackage);
            await spreadSettingsProcessor.Process(package).ConfigureAwait(false);
        }

        /// <summary>
        /// Groups still awaiting first-time initialization get the initial policy; every other
        /// state uses the updating policy.
        /// </summary>
        private IAsyncPolicy SelectPolicy(ContentGroupInfo groupInfo) => groupInfo.ContentState switch {
            SynchronizationState.INITIALIZATION_REQUIRED => initialPolicy,
            _ => updatePolicy
        };

        /// <summary>
        /// The app filter element group is derived from the same profile id, so each profile gets
        /// its own imported database. The processor step runs only after CreateFromStream finishes,
        /// so it sees the freshly imported collection.
        /// </summary>
        private async Task LoadDatabase(string filename, ISynchronizationFlow flow, CancellationToken cancellationToken = default) {
            using var profile = flow.ProfilerStep?.Step("Import app filter element database");

            var machineProfileIdentifier = flow.ContentGroup;
            var profileId = ContentGroup.GetMachineProfileId(machineProfileIdentifier);
            var appFilterElementIdentifier = ContentGroup.GetAppFilterElement(profileId);

            HttpResponseMessage response;
            using (profile?.Step("Calling API")) {
                response = await api.GetDatabase(filename, cancellationToken).ConfigureAwait(false);
            }

            using (profile?.Step("Processing")) {
                // The stream is disposed when the processing step ends, after CreateFromStream has
                // consumed it.
                await using var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
                flow.ReportProgress(new PercentProgress(0.66f));
                await databaseRegistry.CreateFromStream(appFilterElementIdentifier, stream).ConfigureAwait(false);
            }

            using (profile?.Step("Updating favorites")) {
                var package = new AppFilterElementSynchronizationPackage(machineProfileIdentifier, appFilterElementIdentifier);
                await appFilterElementProcessor.Process(package).ConfigureAwait(false);
            }
        }

        private static void ValidateResponse(MachineProfileResponseDto? response) {
            if (response is null) {
                throw new ProcessingException("The response value is null.");
            }
        }
    }
}
