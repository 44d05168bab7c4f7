/*
 * Processes a sequence of items; besides the inherited Process, an overload also takes the
 * Identifiable content group.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SpreaderToolbox.Synchronization.Models;

#nullable enable

namespace SpreaderToolbox.Synchronization.Processing
{
    public interface ICollectionProcessor<in T> : IProcessor<IEnumerable<T>>
    {
        Task Process(IEnumerable<T> item, Identifiable contentGroup);
    }
}
