/*
 * Loads the signed-in user's profile from the configured profile endpoint. The access token is
 * added as an access_token query parameter to a GET request. The JSON response is deserialized
 * with the authentication JSON settings, and its user part is mapped to a User. Failures during
 * sending and mapping are reported as ProfileLoadException.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication.Configuration;
using Selviria.IoM.AppFramework.Authentication.Exceptions;
using Selviria.IoM.AppFramework.Authentication.Extensions.System;
using Selviria.IoM.AppFramework.Authentication.Models;
using Selviria.IoM.AppFramework.Authentication.Profile.Models;
using Selviria.IoM.AppFramework.Authentication.Profile.Models.Dtos;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.Http;
using Selviria.IoM.AppFramework.Core.Json;

#nullable enable

namespace Selviria.IoM.AppFramework.Authentication.Profile
{
    internal class ProfileEndpoint : IProfileEndpoint
    {
        private readonly IAuthenticationConfiguration configuration;
        private readonly IHttpClientFactory http;
        private readonly IJsonFactory json;

        private readonly UserProfileMapper mapper = new UserProfileMapper();

        /// <summary>
        /// Takes the endpoint settings from the authentication configuration section of the
        /// collection and delegates to the other constructor.
        /// </summary>
        public ProfileEndpoint(
            IConfigurationCollection configurations,
            IHttpClientFactory http,
            IJsonFactory json)
            : this(configurations.GetSection<IAuthenticationConfigurationSection>().Configuration, http, json)
        {
        }

        public ProfileEndpoint(IAuthenticationConfiguration configuration, IHttpClientFactory http, IJsonFactory json)
        {
            this.configuration = configuration;

            this.http = http;
            this.json = json;
        }

        public async Task<User> GetAsync(Token accessToken, CancellationToken cancellationToken = default)
        {
            var endpointUri = configuration.ProfileEndpoint;
            // Token validity is checked here, before the try block, so an invalid token surfaces
            // as ArgumentException rather than ProfileLoadException. The request is disposed when
            // the method exits.
            using var requestMessage = BuildRequest(endpointUri, accessToken);

            // Fetch the profile
            var client = http.CreateClient(AuthenticationNames.HTTP_CLIENT_NAME);

            try
            {
                var deserializer = json.CreateDeserializer(AuthenticationNames.JSON_NAME);

                var result = await
                    client.SendForJsonResultAsync<ProfileResponseDto>(requestMessage, deserializer, cancellationToken)
                        .ConfigureAwait(false);
                return ProcessResult(result);
            }
            catch (Exception ex)
            {
                // Every exception from sending, deserializing or ProcessResult is wrapped as the
                // inner exception of a new ProfileLoadException. This includes cancellation and
                // the ProfileLoadException thrown in ProcessResult.
                throw new ProfileLoadException("Failed to exchange a token", ex);
            }
        }

        private static HttpRequestMessage BuildRequest(Uri endpointUri, Token accessToken)
        {
            if (!accessToken.Valid)
            {
                throw new ArgumentException(@"Given access token is not valid", nameof(accessToken));
            }

            var uri = new UriBuilder(endpointUri)
                .SetQueryString(new Dictionary<string, string>
                {
                    ["access_token"] = accessToken.Value
                })
                .Uri;

            return new HttpRequestMessage(HttpMethod.Get, uri);
        }

        private User ProcessResult(ProfileResponseDto? rawResult)
        {
            // Rejects both a missing response body and a response without a user; a null result
            // from the mapper is rejected the same way below.
            if (rawResult?.User == null)
            {
                throw new ProfileLoadException("Profile endpoint returned no user object");
            }

            var result = mapper.Map(rawResult.User);
            if (result == null)
            {
                throw new ProfileLoadException("Profile endpoint returned no user object");
            }

            return result;
        }
    }
}
