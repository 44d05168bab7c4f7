using System;
using System.Threading.Tasks;

namespace SpreaderToolbox.API
{
    public interface IApiFactory : IDisposable
    {
        /// <summary>
        /// T is expected to be a Refit interface such as ISelmeRoApi.
        /// </summary>
        T Create<T>();

        Task<String> ResolveToken();
    }
}
