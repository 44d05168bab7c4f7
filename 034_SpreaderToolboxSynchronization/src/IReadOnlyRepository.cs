/*
 * Read access that returns all stored items of a reference type in one call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SpreaderToolbox.Synchronization
{
	public interface IReadOnlyRepository<T> where T : class
	{
		Task<IReadOnlyList<T>> GetAll();
	}
}
