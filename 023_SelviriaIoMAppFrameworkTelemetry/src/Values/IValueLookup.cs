/*
 * Looks up signal values by descriptor: Has checks presence for any descriptor, and Get returns
 * the typed value.
 */
using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Values
{
    public interface IValueLookup
    {
        ISignalValue<T> Get<T>(IDescriptor<T> descriptor) where T : struct;
        bool Has(IDescriptor descriptor);
    }
}
