/*
 * Where a remote API is reached and how long a call to it may take.
 */
using System;

namespace SpreaderToolbox.Synchronization.Remote
{
    public interface IApiEndpointConfiguration
    {
        Uri BaseAddress { get; }
        TimeSpan Timeout { get; }
    }
}
