// Stands in for Microsoft.AppCenter.AppCenter (package not served; plain stand-in of the App Center service):
// Start records which services were started; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly HashSet<Type> started = new();

        public static void Start(string appSecret, params Type[] services)
        {
            lock (started)
                started.UnionWith(services);
        }

        internal static bool IsStarted(Type service)
        {
            lock (started)
                return started.Contains(service);
        }
    }

    /// <summary>One App Center service's enabled flag: on by default, in force once the service is started.</summary>
    internal sealed class ServiceFlag
    {
        readonly Type service;
        volatile bool enabled = true;

        public ServiceFlag(Type service) => this.service = service;

        public bool IsActive => enabled && AppCenter.IsStarted(service);

        public Task<bool> IsEnabledAsync() => Task.FromResult(IsActive);

        public Task SetEnabledAsync(bool value)
        {
            enabled = value;
            return Task.CompletedTask;
        }
    }
}
