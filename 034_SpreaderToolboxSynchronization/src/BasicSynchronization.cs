/*
 * Runs the synchronization of the basic content group: a flow created for that group wraps one
 * server call for the primary language, then three collection processors consume the translations,
 * slider position factors and working width lookup objects from the response at the same time. The
 * retry policy is picked for each run from the group's stored state. Progress is reported as half
 * once the call returns and grows by a third of that half as each processor finishes.
 */
using System.Threading;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.System;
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
    public interface IBasicSynchronization : ISynchronization { }

    internal sealed class BasicSynchronization : IBasicSynchronization
    {
        public BasicSynchronization(
            ISynchronizationFlowFactory flowFactory,
            ICollectionProcessor<Translation> translationProcessor,
            ICollectionProcessor<SliderPositionFactor> positionFactorProcessor,
            ICollectionProcessor<WorkingWidthLookupObject> workingWidthProcessor,
            IApiFactory apiFactory,
            IReadOnlyPolicyRegistry<string> policyRegistry,
            ICultureInfoService cultureInfoService)
        {
            this.flowFactory = flowFactory;
            this.translationProcessor = translationProcessor;
            this.positionFactorProcessor = positionFactorProcessor;
            this.workingWidthProcessor = workingWidthProcessor;
            this.cultureInfoService = cultureInfoService;

            // Both policies are looked up once here by their registry keys; SelectPolicy picks
            // between them on each run.
            initialPolicy = policyRegistry.Get<IAsyncPolicy>("SYNCHRONIZATION_INITIAL");
            updatePolicy = policyRegistry.Get<IAsyncPolicy>("SYNCHRONIZATION_UPDATING");
            api = apiFactory.Create<ISyncApi>();
        }

        public async Task Perform(IMutableContext context, CancellationToken cancellationToken = default)
        {
            var ownContentGroup = ContentGroup.Basic;
            // The using declaration disposes the flow when Perform returns, whether Execute
            // finished or threw.
            using var flow = await flowFactory.Create(
                context, ownContentGroup,
                SelectPolicy
            ).ConfigureAwait(false);

            await flow.Execute(DoPerform, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Passed to the flow factory as a selector: a group whose stored state is
        /// INITIALIZATION_REQUIRED gets the initial policy, and every other state gets the updating
        /// policy.
        /// </summary>
        private IAsyncPolicy SelectPolicy(ContentGroupInfo groupInfo)
            => groupInfo.ContentState switch
                {
                    SynchronizationState.INITIALIZATION_REQUIRED => initialPolicy,
                    _ => updatePolicy
                };


        private async Task DoPerform(ISynchronizationFlow flow, CancellationToken cancellationToken = default)
        {
            string language = cultureInfoService.PrimaryLanguage;

            BasicSyncResponseDto response;
            // ProfilerStep may be null; the null-conditional then yields a null using target and
            // no step is recorded.
            using (flow.ProfilerStep?.Step("Calling API"))
            {
                response = await api.BasicSync(language, cancellationToken).ConfigureAwait(false);
            }

            // Checked before any progress is reported, so a null response ends the run with a
            // ProcessingException before the processors touch its collections.
            ValidateResponse(response);

            var progressLock = new object();
            // The API call counts as the first half; the three processors share the remaining
            // half.
            var progress = PercentProgress.Half;
            flow.ReportProgress(progress);

            using (flow.ProfilerStep?.Step("Processing"))
            {
                // All three Process calls start before anything is awaited, so the collections are
                // processed concurrently.
                Task[] processors = {
                    this.translationProcessor.Process(response.AppTranslations),
                    this.positionFactorProcessor.Process(response.SliderPositionFactors),
                    this.workingWidthProcessor.Process(response.WorkingWidthLookupObjects),
                };

                foreach (Task processor in processors)
                {
                    // Each continuation adds a third of Half, so after all three have run the
                    // total has grown by one more Half. ContinueWith without options runs whether
                    // the processor succeeded or failed, and the lock keeps the add-and-report
                    // steps of continuations on different threads from interleaving.
                    _ = processor.ContinueWith(
                        unused =>
                        {
                            lock (progressLock)
                            {
                                progress += (PercentProgress.Half / 3f);
                                flow.ReportProgress(progress);
                            }
                        },
                        cancellationToken
                    );
                }
                // Awaits the processors themselves; if one of them fails, its exception surfaces
                // from this method.
                await Task.WhenAll(processors).ConfigureAwait(false);
            }
        }

        private static void ValidateResponse(BasicSyncResponseDto response)
        {
            if (response == null)
            {
                throw new ProcessingException("The response value is null.");
            }
        }

        private readonly ISynchronizationFlowFactory flowFactory;
        private readonly ICollectionProcessor<Translation> translationProcessor;
        private readonly ICollectionProcessor<SliderPositionFactor> positionFactorProcessor;
        private readonly ICollectionProcessor<WorkingWidthLookupObject> workingWidthProcessor;
        private readonly ICultureInfoService cultureInfoService;
        private readonly ISyncApi api;
        private readonly IAsyncPolicy initialPolicy;
        private readonly IAsyncPolicy updatePolicy;
    }
}
