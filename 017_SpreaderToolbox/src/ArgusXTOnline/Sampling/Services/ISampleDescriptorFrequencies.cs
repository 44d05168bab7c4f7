/*
 * Splits sample descriptors into two groups, Frequent and Infrequent, each exposed as an
 * enumerable.
 */
using System.Collections.Generic;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace SpreaderToolbox.ArgusXTOnline.Sampling.Services
{
    public interface ISampleDescriptorFrequencies
    {
        IEnumerable<IDescriptor> Frequent { get; }
        IEnumerable<IDescriptor> Infrequent { get; }
    }
}
