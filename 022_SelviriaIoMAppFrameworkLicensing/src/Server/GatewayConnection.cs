/*
 * Gateway client for license queries: each public method wraps its DTO in a resource and a request
 * envelope, then hands it to Send together with a mapper for the reply. Send builds the endpoint
 * URI from the configured base, calls the JSON:API client and returns a Result holding either the
 * mapped value or a GatewayError. Failures arrive as JsonApiException, and DeriveGatewayError
 * turns their client error code, server error list or HTTP status into a GatewayStatusCode. The
 * UriBuilder is one shared field that EndpointUri rewrites on every call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Functional;
using Selviria.IoM.AppFramework.Licensing.Configuration;
using Selviria.IoM.AppFramework.Licensing.Extensions;
using Selviria.IoM.AppFramework.Licensing.Server.Dto;
using Selviria.IoM.AppFramework.Licensing.Server.JsonApi;

namespace Selviria.IoM.AppFramework.Licensing.Server
{
    [SuppressMessage("Style", "IDE1006", Justification = "CQRS handlers make use of leading underscore convention which makes constructor hard to detect properly.")]
    internal sealed class GatewayConnection : IGatewayConnection
    {
        public const uint API_VERSION = 1;

        /// <summary>
        /// Exact detail text the gateway sends for an unknown machine; the comparison is ordinal,
        /// so case and spacing must match.
        /// </summary>
        private const string ERROR_MACHINENUMBER_NOT_FOUND = "machinenumber not found";

        private readonly IJsonApiClient apiClient;

        private readonly ILicensingEndpointConfiguration configuration;

        /// <summary>
        /// Built once from the configured base; EndpointUri replaces only its Path, so scheme,
        /// host, port and query all come from configuration.
        /// </summary>
        private readonly UriBuilder gatewayApiBase;


        /// <inheritdoc />
        public GatewayConnection(IJsonApiClient apiClient, ILicensingEndpointConfiguration configuration)
        {
            this.apiClient = apiClient;
            this.configuration = configuration;

            this.gatewayApiBase = new UriBuilder(configuration.GatewayApiBase);
        }

        /// <summary>
        /// Reads the endpoint settings from the licensing section of a configuration collection and
        /// defers to the main constructor.
        /// </summary>
        public GatewayConnection(IJsonApiClient apiClient, Core.Configuration.IConfigurationCollection configuration) : this(apiClient, configuration.GetSection<Configuration.ILicensingConfigurationSection>().EndpointConfiguration)
        {
        }

        /// <summary>
        /// Posts the request as a resource of type license and returns only each item's attributes;
        /// missing or empty data yields an empty array, not an error.
        /// </summary>
        public Task<Result<IReadOnlyList<LicenseStatusResponse>, GatewayError>> GetLicensesByType(string licenseType, LicenseByTypeRequest request, CancellationToken cancellationToken = default)
        {
            var wrappedRequest = Request.For(new Resource<LicenseByTypeRequest>("license", request));

            // The license type fills the {0} placeholder, giving a path segment per type under the
            // base path.
            return Send<Resource<LicenseByTypeRequest>, List<Resource<LicenseStatusResponse>>, IReadOnlyList<LicenseStatusResponse>>(HttpMethod.Post, "licences/type/{0}".Interpolate(licenseType), wrappedRequest, (Response<List<Resource<LicenseStatusResponse>>> response) =>
            {
                if (response.Data == null || response.Data.Count < 1) return Array.Empty<LicenseStatusResponse>();

                return response.Data.Select(resource => resource.Attributes).ToImmutableList();
            }, cancellationToken);
        }

        /// <summary>
        /// Lists all licenses for one machine, keeping each item's id and type along with its
        /// status; missing or empty data yields an empty array.
        /// </summary>
        public Task<Result<IReadOnlyList<LicenseForMachineResponse>, GatewayError>> GetAllLicensesForMachine(AllLicensesForMachineRequest request, CancellationToken cancellationToken = default)
        {
            var wrappedRequest = Request.For(new UnidentifiableResource<AllLicensesForMachineRequest>(request));

            return Send<UnidentifiableResource<AllLicensesForMachineRequest>, List<Resource<LicenseStatusResponse>>, IReadOnlyList<LicenseForMachineResponse>>(HttpMethod.Post, "licenses/all/machine", wrappedRequest, (Response<List<Resource<LicenseStatusResponse>>> response) =>
            {
                if (response.Data == null || response.Data.Count < 1) return Array.Empty<LicenseForMachineResponse>();

                return response.Data.Select(resource => new LicenseForMachineResponse(resource)).ToImmutableList();
            }, cancellationToken);
        }

        /// <summary>
        /// Only JsonApiException is caught here, since JsonApiClient.SendAsync converts other
        /// failures into it; an exception thrown by resultMapper reaches the caller unchanged.
        /// </summary>
        private async Task<Result<TSuccess, GatewayError>> Send<TRequest, TResponse, TSuccess>(HttpMethod method, string endpoint, Request<TRequest> wrappedRequest, Func<Response<TResponse>, TSuccess> resultMapper, CancellationToken cancellationToken = default) where TRequest : class where TResponse : class
        {
            var requestUri = EndpointUri(endpoint);

            try
            {
                var response = await apiClient.SendAsync<TRequest, TResponse>(method, requestUri, wrappedRequest, cancellationToken).ConfigureAwait(false);

                var success = resultMapper(response);

                return Success<TRequest, TResponse, TSuccess>(success);
            }
            catch (JsonApiException ex)
            {
                var error = DeriveGatewayError(ex);

                return Failure<TRequest, TResponse, TSuccess>(error);
            }
        }

        /// <summary>
        /// Missing or invalid tokens become AUTHORIZATION_FAILED, transport faults and unknown
        /// codes REQUEST_FAILED, and parse failures DESERIALIZATION_FAILED; error lists and HTTP
        /// statuses are resolved further below.
        /// </summary>
        private static GatewayError DeriveGatewayError(JsonApiException ex)
        {
            switch (ex.ErrorCode)
            {
                case ClientErrorCode.ACCESS_TOKEN_MISSING:
                case ClientErrorCode.ACCESS_TOKEN_INVALID:
                    return new GatewayError(GatewayStatusCode.AUTHORIZATION_FAILED, ex);

                case ClientErrorCode.REQUEST_FAILED:
                    return new GatewayError(GatewayStatusCode.REQUEST_FAILED, ex);

                case ClientErrorCode.ERROR_RESPONSE:
                    // With no error list to summarize, the exception's own message is used.
                    if (ex.Errors == null) return new GatewayError(GatewayStatusCode.ERROR_RESPONSE, ex);

                    // Only a lone error whose Detail is exactly the machine-not-found text counts
                    // as NOT_FOUND; if other errors come with it, the joined messages below apply.
                    if (ex.Errors.Count == 1 && string.Equals(ex.Errors[0].Detail, ERROR_MACHINENUMBER_NOT_FOUND, StringComparison.Ordinal))
                    {
                        return new GatewayError(GatewayStatusCode.NOT_FOUND, ERROR_MACHINENUMBER_NOT_FOUND, ex);
                    }

                    // Joins each error's Message with newlines, so two errors with messages A and
                    // B give the message A, a newline, then B.
                    var message = string.Join("\n", ex.Errors.Select(error => error.Message));
                    return new GatewayError(GatewayStatusCode.ERROR_RESPONSE, message, ex);

                case ClientErrorCode.NON_SUCCESS_HTTP_STATUS_CODE:
                    // With no HTTP response there is no status to map, so the call is reported as
                    // a failed request.
                    if (ex.Response == null) return new GatewayError(GatewayStatusCode.REQUEST_FAILED, ex);

                    var status = MapHttpStatusCodeToGatewayStatusCode(ex.Response.StatusCode);
                    return new GatewayError(status, ex);

                case ClientErrorCode.DESERIALIZATION_FAILED:
                    return new GatewayError(GatewayStatusCode.DESERIALIZATION_FAILED, ex);

                default:
                    return new GatewayError(GatewayStatusCode.REQUEST_FAILED, ex);
            }
        }

        /// <summary>
        /// Both 400 and 401 map to AUTHORIZATION_FAILED, 500 to SERVER_ERROR and 404 to NOT_FOUND;
        /// every other code, including other 5xx statuses, becomes REQUEST_FAILED.
        /// </summary>
        private static GatewayStatusCode MapHttpStatusCodeToGatewayStatusCode(HttpStatusCode statusCode)
        {
            switch (statusCode)
            {
                case HttpStatusCode.BadRequest:
                    return GatewayStatusCode.AUTHORIZATION_FAILED;

                case HttpStatusCode.Unauthorized:
                    return GatewayStatusCode.AUTHORIZATION_FAILED;

                case HttpStatusCode.InternalServerError:
                    return GatewayStatusCode.SERVER_ERROR;

                case HttpStatusCode.NotFound:
                    return GatewayStatusCode.NOT_FOUND;

                default:
                    return GatewayStatusCode.REQUEST_FAILED;
            }
        }

        /// <summary>
        /// Appends the endpoint to the base's absolute path with no separator, so a base path of
        /// /api/ and endpoint licenses/all/machine give /api/licenses/all/machine. Because the
        /// builder is a shared field, each call overwrites the previous path.
        /// </summary>
        private Uri EndpointUri(string endpoint)
        {
            this.gatewayApiBase.Path = configuration.GatewayApiBase.AbsolutePath + endpoint;

            return this.gatewayApiBase.Uri;
        }

        /// <summary>
        /// Builds the success or failure side of the Result that Send returns.
        /// </summary>
        internal static Result<TSuccess, GatewayError> Success<TRequest, TResponse, TSuccess>(TSuccess value) where TRequest : class where TResponse : class => new Result<TSuccess, GatewayError>(value);

        internal static Result<TSuccess, GatewayError> Failure<TRequest, TResponse, TSuccess>(GatewayError error) where TRequest : class where TResponse : class => new Result<TSuccess, GatewayError>(error);
    }
}
