/*
 * Runs the daily check: at most once per calendar day in incremental mode, or on every full run,
 * it sends the server the machine types of the stored profiles, the preferred countries and the
 * last basic and profile synchronization times, and gets back which parts need updating. From that
 * answer it runs the basic synchronization and the synchronization of each affected machine
 * profile, one after another, each in its own sub-context of the current context. Full mode skips
 * every check and synchronizes everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Polly;
using Polly.Registry;
using SpreaderToolbox.API;
using SpreaderToolbox.Synchronization.Dtos;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Processing;
using SpreaderToolbox.Synchronization.Remote;

using static SpreaderToolbox.Synchronization.Models.ContentGroup;

namespace SpreaderToolbox.Synchronization
{
    public interface IDailyCheckSynchronization : ISynchronization { }

    internal sealed class DailyCheckSynchronization : IDailyCheckSynchronization
    {
        public DailyCheckSynchronization(
            ISynchronizationFlowFactory flowFactory,
            IApiFactory apiFactory,
            IReadOnlyPolicyRegistry<string> policyRegistry,
            ICultureInfoService cultureInfoService,
            IContentGroupInfoService contentGroupInfoService,
            IReadOnlyRepository<MachineProfile> machineProfileRepository,
            IBasicSynchronization basicSynchronization,
            IMachineProfileSynchronization machineProfileSynchronization)
        {
            this.flowFactory = flowFactory;
            this.cultureInfoService = cultureInfoService;
            this.contentGroupInfoService = contentGroupInfoService;
            this.machineProfileRepository = machineProfileRepository;
            this.basicSynchronization = basicSynchronization;
            this.machineProfileSynchronization = machineProfileSynchronization;
            this.api = apiFactory.Create<ISyncApi>();
            // One policy serves every run, whatever state the daily check group is in.
            this.policy = policyRegistry.Get<IAsyncPolicy>("DAILYCHECK_SYNCHRONIZATION");
        }

        public async Task Perform(IMutableContext context, CancellationToken cancellationToken = default)
        {
            var ownContentGroup = ContentGroup.DailyCheck;
            using var flow = await flowFactory.Create(
                context, ownContentGroup,
                policy
            ).ConfigureAwait(false);

            await flow.Execute(DoPerform, cancellationToken).ConfigureAwait(false);
        }

        private async Task DoPerform(ISynchronizationFlow flow, CancellationToken cancellationToken = default)
        {
            // When no check is due, the flow still runs to the end, but no server call and no
            // partial synchronization happens.
            if (!ShouldTriggerDailyCheck(flow.Context, flow.ContentGroupInfo))
            {
                return;
            }

            // The stored profiles drive the whole check: their machine types and timestamps go
            // into the request, and they are the candidates for re-synchronization afterwards.
            var profiles = await machineProfileRepository.GetAll().ConfigureAwait(false);
            var request = await CreateRequest(profiles).ConfigureAwait(false);

            var response = await api.UpdateCheck(request, cancellationToken).ConfigureAwait(false);

            if (response == null)
            {
                throw new ProcessingException("Daily check response is null");
            }

            var publishedMessages = TriggerPartialSynchronizations(
                flow.Context, response, profiles, cancellationToken
            );

            // The partial synchronizations all run inside this one task, so awaiting it lets a
            // failure in the basic or any profile synchronization end the daily check flow.
            await Task.WhenAll(new Task[]
            {
                publishedMessages
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Full mode or a check that was never recorded always returns true. Otherwise only
        /// calendar dates are compared: a check recorded late on the previous day returns true
        /// right after midnight, one recorded earlier the same day returns false. The stored
        /// value's Date uses its own offset, while today's date is taken in UTC.
        /// </summary>
        internal bool ShouldTriggerDailyCheck(IContext context, ContentGroupInfo groupInfo)
        {
            if (context.Mode == SynchronizationModeRequest.FULL)
            {
                return true;
            }

            var lastSynchronizedAt = groupInfo.LastSynchronizedAt;

            if (!lastSynchronizedAt.HasValue)
            {
                return true;
            }

            var today = DateTimeOffset.UtcNow;

            return lastSynchronizedAt.Value.Date < today.Date;
        }

        private async Task<UpdateCheckDto> CreateRequest(IReadOnlyList<MachineProfile> profiles)
        {
            var machineTypes = GetMachineTypes(profiles);
            var countries = SyncApi.PrepareCountries(cultureInfoService.PreferredCountries);
            var (lastBasicSync, lastProfileSync) = await GetLastSynchronizationTimestamps(profiles).ConfigureAwait(false);

            // The profile timestamp is passed before the basic timestamp, the reverse of the order
            // in which GetLastSynchronizationTimestamps returns them.
            return new UpdateCheckDto(
                lastProfileSync,
                lastBasicSync,
                machineTypes,
                countries
            );
        }

        /// <summary>
        /// The basic synchronization runs first and must finish before the profiles are visited;
        /// profiles are then synchronized one at a time, in repository order.
        /// </summary>
        private async Task TriggerPartialSynchronizations(IMutableContext context, UpdateCheckResponseDto response, IEnumerable<MachineProfile> profiles, CancellationToken cancellationToken = default)
        {
            if (ShouldTriggerBasicSynchronization(context, response))
            {
                IMutableContext subContext = context.CreateSubContext("basic");

                await basicSynchronization.Perform(subContext, cancellationToken).ConfigureAwait(false);
            }

            foreach (MachineProfile profile in profiles)
            {
                if (ShouldTriggerMachineProfileSynchronization(context, response, profile))
                {
                    // Each profile gets a sub-context named after its id; a profile with id 7 gets
                    // "machine profile 7".
                    IMutableContext subContext = context.CreateSubContext($"machine profile {profile.id}");

                    await machineProfileSynchronization.Perform(subContext, profile.id, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Full mode forces the basic synchronization; otherwise the server's flag decides.
        /// </summary>
        private static bool ShouldTriggerBasicSynchronization(IContext context, UpdateCheckResponseDto response)
        {
            if (context.Mode == SynchronizationModeRequest.FULL)
            {
                return true;
            }

            return response.BasicUpdateState;
        }

        private static bool ShouldTriggerMachineProfileSynchronization(IContext context, UpdateCheckResponseDto response, MachineProfile profile)
        {
            if (context.Mode == SynchronizationModeRequest.FULL)
            {
                return true;
            }

            var machineTypeUpdateStates = response.MachineTypeUpdateStates;

            // Without update states from the server, no profile is re-synchronized in incremental
            // mode.
            if (machineTypeUpdateStates == null)
            {
                return false;
            }

            // A profile matches when some entry is true and its key equals the profile's machine
            // type under ordinal, case-sensitive comparison: with entries A true and B false, only
            // profiles of type A are synchronized.
            return machineTypeUpdateStates.Any(
                item => item.Value &
                    profile.spreader.machineType.Equals(item.Key, StringComparison.Ordinal)
            );
        }

        private async Task<(string, string)> GetLastSynchronizationTimestamps(IEnumerable<MachineProfile> profiles)
        {
            var profileInfos = await LoadContentGroupInfos(profiles).ConfigureAwait(false);
            var basicInfo = await contentGroupInfoService.LoadAsync(Basic).ConfigureAwait(false);

            var lastBasicSync = basicInfo.LastSynchronizedAt;
            // Min over nullable values skips profiles without a timestamp and returns null when
            // none has one or there are no profiles, so the oldest known profile synchronization
            // is sent.
            var lastSync = profileInfos.Min(info => info.LastSynchronizedAt);

            return (Stringify(lastBasicSync), Stringify(lastSync));
        }

        private async Task<IEnumerable<ContentGroupInfo>> LoadContentGroupInfos(IEnumerable<MachineProfile> profiles)
        {
            // All loads start together; Task.WhenAll returns their results in profile order.
            var tasks = profiles
                .Select(profile => (profile, identifiable: GetMachineProfile(profile.id)))
                .Select(a => (a.profile, task: contentGroupInfoService.LoadAsync(a.identifiable)))
                .Select(a => a.task);

            return await Task.WhenAll(tasks).ConfigureAwait(false);
        }

        /// <summary>
        /// Duplicates are removed, so several profiles of the same machine type send that type
        /// once.
        /// </summary>
        private static IReadOnlyList<string> GetMachineTypes(IEnumerable<MachineProfile> profiles)
            => profiles.Select(item => item.spreader.machineType).Distinct().ToArray();

        /// <summary>
        /// A missing timestamp becomes DateTimeOffset.MinValue, formatted with the round-trip "o"
        /// pattern like any other value, so the request never carries an empty field.
        /// </summary>
        internal static string Stringify(DateTimeOffset? value)
            => (value ?? DateTimeOffset.MinValue).ToString("o");


        private readonly ISynchronizationFlowFactory flowFactory;
        private readonly ICultureInfoService cultureInfoService;
        private readonly IContentGroupInfoService contentGroupInfoService;
        private readonly IReadOnlyRepository<MachineProfile> machineProfileRepository;
        private readonly IBasicSynchronization basicSynchronization;
        private readonly IMachineProfileSynchronization machineProfileSynchronization;
        private readonly ISyncApi api;
        private readonly IAsyncPolicy policy;
    }
}
