/*
 * Exposes the known signal descriptors as an enumerable sequence.
 */
using System.Collections.Generic;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Description
{
    public interface IDescriptorRepository
    {
        IEnumerable<IDescriptor> Descriptors { get; }
    }
}
