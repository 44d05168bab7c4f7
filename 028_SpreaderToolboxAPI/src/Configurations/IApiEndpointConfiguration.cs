/*
 * Endpoint settings: a fixed base address, plus a timeout and a profiling flag that callers may
 * change.
 */
using System;

namespace SpreaderToolbox.API.Configurations
{
    public interface IApiEndpointConfiguration
    {
        Uri BaseAddress { get; }

        TimeSpan Timeout { get; set; }


        bool EnableProfiling { get; set; }
    }
}
