using System;
using SpreaderToolbox.API.Authentication;
using SpreaderToolbox.API.Configurations;

namespace SpreaderToolbox.API
{
    /// <summary>
    /// Builds the factory for the API clients: <c>new ApiFactoryBuilder(configuration).WithAccessTokenStorage(storage).Build()</c>.
    /// </summary>
    public sealed class ApiFactoryBuilder
    {
        private readonly IApiEndpointConfiguration configuration;
        private IAccessTokenStorage storage;

        public ApiFactoryBuilder(IApiEndpointConfiguration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// The storage the API token is loaded from and, after each remote fetch, stored to.
        /// </summary>
        public ApiFactoryBuilder WithAccessTokenStorage(IAccessTokenStorage storage)
        {
            this.storage = storage;
            return this;
        }

        public IApiFactory Build()
        {
            return new ApiFactory(configuration, storage ?? throw new InvalidOperationException("An access token storage is required: call WithAccessTokenStorage first."));
        }
    }
}
