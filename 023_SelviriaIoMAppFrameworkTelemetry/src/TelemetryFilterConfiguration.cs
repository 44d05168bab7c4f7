/*
 * Exposes the distinct message-ID filters of all descriptors in the repository as an
 * IFilterConfigurationSource. Each read of Configurations builds a new query over the repository's
 * Descriptors.
 */
using System.Collections.Generic;
using System.Linq;
using Zenvabex.Can.Filters;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace Selviria.IoM.AppFramework.Telemetry.Core
{
    public sealed class TelemetryFilterConfiguration : IFilterConfigurationSource
    {
        private readonly IDescriptorRepository descriptorRepository;

        public TelemetryFilterConfiguration(IDescriptorRepository descriptorRepository)
        {
            this.descriptorRepository = descriptorRepository;
        }

        public IEnumerable<IFilterConfiguration> Configurations =>
            descriptorRepository.Descriptors.Select(descriptor => descriptor.ParseInstruction.MessageIdFilter).Distinct();
    }
}
