/*
 * Contract for obtaining an access token string asynchronously, with optional cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.API.Authentication
{
    public interface ITokenResolver
    {
        Task<String> Resolve(CancellationToken cancellationToken = default);
    }
}
