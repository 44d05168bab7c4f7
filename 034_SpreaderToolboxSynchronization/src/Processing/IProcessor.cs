/*
 * Generic asynchronous processing of one item, contravariant in T.
 */
using System.Threading.Tasks;

namespace SpreaderToolbox.Synchronization.Processing
{
    public interface IProcessor<in T>
    {
        Task Process(T item);
    }
}
