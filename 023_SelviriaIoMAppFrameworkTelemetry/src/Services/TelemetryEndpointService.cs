/*
 * Posts telemetry messages as JSON to the configured endpoint through a named HTTP client that
 * declares JSON as its accepted response type. With no endpoint configured, Send returns without
 * sending and logs this once per instance. A non-success status code, and any other exception from
 * the post, reach the caller as SendTelemetryDataException carrying the number of signals in the
 * message.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.AppFramework.Telemetry.Core.Configuration;
using Selviria.IoM.AppFramework.Telemetry.Core.Exceptions;
using Selviria.IoM.AppFramework.Telemetry.Core.Models;
using Microsoft.Extensions.Logging;
using IHttpClientFactory = Selviria.IoM.AppFramework.Core.Http.IHttpClientFactory;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Services
{
    internal sealed class TelemetryEndpointService : SafeDisposable, ITelemetryEndpointService
    {
        /// <summary>
        /// The client is created under this name, and the setup registers an access-token message
        /// handler under the same name.
        /// </summary>
        public const string HTTP_CLIENT_NAME = "TelemetryEndpointService";
        private const string ACCEPT_CONTENTTYPE = "application/json";

        private readonly HttpClient httpClient;
        private readonly ILogger<TelemetryEndpointService> logger;
        private readonly ITelemetryEndpointConfiguration endpointConfiguration;

        /// <summary>
        /// Set after the first missing-endpoint message so that later sends stay silent.
        /// </summary>
        private bool loggedEmptyEndpointConfiguration;

        /// <summary>
        /// Reads the endpoint settings from the telemetry configuration section.
        /// </summary>
        public TelemetryEndpointService(IConfigurationCollection configurationCollection, IHttpClientFactory httpClientFactory, ILoggerFactory loggerFactory) : this(configurationCollection.GetSection<ITelemetryConfigurationSection>().EndpointConfiguration, httpClientFactory, loggerFactory)
        {
        }

        public TelemetryEndpointService(ITelemetryEndpointConfiguration endpointConfiguration, IHttpClientFactory httpClientFactory, ILoggerFactory loggerFactory)
        {
            this.endpointConfiguration = endpointConfiguration;
            logger = loggerFactory.CreateLogger<TelemetryEndpointService>(this);
            httpClient = httpClientFactory.CreateClient(HTTP_CLIENT_NAME);
            // The header goes into the client's default headers, so every request from this client
            // carries it.
            httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(ACCEPT_CONTENTTYPE));
        }

        public async Task Send(Message message, CancellationToken cancellationToken = default)
        {
            EnsureUndisposed();

            if (endpointConfiguration.Endpoint == null)
            {
                LogEmptyEndpointConfiguration();
                return;
            }

            try
            {
                // ConfigureAwait(false) lets the continuation run without the caller's
                // synchronization context.
                var response = await httpClient.PostAsJsonAsync(endpointConfiguration.Endpoint, message, cancellationToken).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    logger.LogError("Failed to deliver {count} signals: Unexpected status code {code}", message.Data.Signals?.Count, response.StatusCode);
                    // The status code travels with the exception so that callers can inspect it; a
                    // null signal list shows as an empty count in the text.
                    throw new SendTelemetryDataException(string.Format("Failed to deliver {0} signals: Unexpected response status code {1}", message.Data.Signals?.Count, response.StatusCode), response.StatusCode);
                }
            }
            catch (Exception e) when (!(e is SendTelemetryDataException))
            {
                throw new SendTelemetryDataException(string.Format("Failed to deliver {0} signals: {1}", message.Data.Signals?.Count, e.Message), e);
            }
        }

        private void LogEmptyEndpointConfiguration()
        {
            if (!loggedEmptyEndpointConfiguration)
            {
                loggedEmptyEndpointConfiguration = true;

                logger.LogInformation("Will not send telemetry data because no endpoint url was set when setting up the framework");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                httpClient.Dispose();
            }
        }
    }
}
