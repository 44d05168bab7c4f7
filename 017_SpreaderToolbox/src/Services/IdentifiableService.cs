using SpreaderToolbox.Core.Services;
using System;

namespace SpreaderToolbox.Services
{
    /// <inheritdoc />
    public class IdentifiableService : IIdentifiableService
    {
        /// <inheritdoc />
        public string DeviceId { get; }

        /// <summary>Creates a new instance of the <see cref="IdentifiableService" /> class.</summary>
        /// <param name="propertyService">The intialized property service.</param>
        /// <param name="reportService">The intialized report service.</param>
        public IdentifiableService(IPropertyService propertyService, IReportService reportService)
        {
            // The id is generated once and persisted, so it stays stable across launches.
            var deviceId = propertyService.LoadDeviceId();
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                deviceId = Guid.NewGuid().ToString();
                // Storing is not awaited so the constructor stays synchronous; a failed store is
                // only reported, and the new id is still used for this session.
                propertyService.StoreDeviceId(deviceId)
                    .ContinueWith(task => reportService.SendCrashReport(task.Exception),
                        global::System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
            }

            DeviceId = deviceId;
        }
    }
}
