/*
 * Key strings for tracking properties, covering exception type and message, operation id, and
 * summary and detailed profiler output.
 */
namespace SpreaderToolbox.Synchronization.Tracking
{
    public static class TrackingProperty
    {
        public const string EXCEPTION_TYPE = "exception type";
        public const string EXCEPTION_MESSAGE = "exception message";
        public const string OPERATIONID = "operation id";
        public const string PROFILER_SUMMARY = "profiler summary";
        public const string PROFILER_DETAILED = "profiler detailed";
    }
}
