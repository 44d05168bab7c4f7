using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SpreaderToolbox.Synchronization.Dtos;
using SpreaderToolbox.Synchronization.Entities;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Processing;
using SpreaderToolbox.Synchronization.Remote;
using SpreaderToolbox.API;
using Polly;
using Polly.Registry;

namespace SpreaderToolbox.Synchronization {
    public interface ISpreadTableCountriesSynchronization : ISynchronization { }

    /// <summary>
    /// Downloads the list of country codes for spread tables and replaces the local collection for
    /// the fixed SpreadTableCountries group with one entity per code. Like the machine profile
    /// synchronization, it runs inside a flow whose retry policy depends on whether the group still
    /// needs initialization.
    /// </summary>
    public class SpreadTableCountriesSynchronization : ISpreadTableCountriesSynchronization, ISynchronization {
        private readonly ISynchronizationFlowFactory flowFactory;
        private readonly ICollectionProcessor<SpreadTableSupportedCountry> countryProcessor;
        private readonly ISyncApi api;
        private readonly IAsyncPolicy initialPolicy;
        private readonly IAsyncPolicy updatePolicy;

        public SpreadTableCountriesSynchronization(ISynchronizationFlowFactory flowFactory, ICollectionProcessor<SpreadTableSupportedCountry> countryProcessor, IApiFactory apiFactory, IReadOnlyPolicyRegistry<string> policyRegistry) {
            this.flowFactory = flowFactory;
            this.countryProcessor = countryProcessor;

            initialPolicy = policyRegistry.Get<IAsyncPolicy>("SYNCHRONIZATION_INITIAL");
            updatePolicy = policyRegistry.Get<IAsyncPolicy>("SYNCHRONIZATION_UPDATING");

            api = apiFactory.Create<ISyncApi>();
        }

        /// <summary>
        /// The flow is disposed after Execute, even if Execute throws.
        /// </summary>
        public async Task Perform(IMutableContext context, CancellationToken cancellationToken = default) {
            var ownContentGroup = ContentGroup.SpreadTableCountries;
            var flow = await flowFactory.Create(context, ownContentGroup, SelectPolicy).ConfigureAwait(false);

            using (flow) {
                await flow.Execute(DoPerform, cancellationToken).ConfigureAwait(false);
            }
        }

        private IAsyncPolicy SelectPolicy(ContentGroupInfo groupInfo) => groupInfo.ContentState switch {
            SynchronizationState.INITIALIZATION_REQUIRED => initialPolicy,
            _ => updatePolicy
        };

        /// <summary>
        /// Calls the API, rejects a null reply, reports PercentProgress.Half, converts each
        /// returned code into an entity and runs the collection processor.
        /// </summary>
        private async Task DoPerform(ISynchronizationFlow flow, CancellationToken cancellationToken = default) {
            SpreadTableCountriesSyncResponseDto response;
            using (flow.ProfilerStep?.Step("Calling API")) {
                // The request always carries an empty list.
                response = await api.SpreadTableCountriesSync(new List<string>(), cancellationToken).ConfigureAwait(false);
            }
            ValidateResponse(response);

            var progressLock = new object();
            var progress = PercentProgress.Half;
            flow.ReportProgress(progress);

            using (flow.ProfilerStep?.Step("Processing")) {
                var countries = new List<SpreadTableSupportedCountry>();
                // The response is enumerated directly and yields the country codes.
                foreach (var code in response) {
                    countries.Add(new SpreadTableSupportedCountry{ CountryCode = code });
                }

                var processors = new[] {
                    countryProcessor.Process(countries.AsReadOnly(), ContentGroup.SpreadTableCountries)
                };

                // Each continuation adds one third of Half under the lock, so with the single
                // processor the final report is Half plus Half/3. The continuations also run when
                // a processor faults, but they are not awaited, so a report may arrive after
                // WhenAll returns.
                foreach (var processor in processors) {
                    processor.ContinueWith(_ => {
                        lock (progressLock) {
                            progress += PercentProgress.Half / 3f;
                            flow.ReportProgress(progress);
                        }
                    }, cancellationToken);
                }

                await Task.WhenAll(processors).ConfigureAwait(false);
            }
        }

        private static void ValidateResponse(SpreadTableCountriesSyncResponseDto? response) {
            if (response is null) {
                throw new ProcessingException("The response value is null.");
            }
        }
    }
}
