using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Authentication.Storage
{
    /// <summary>
    /// Keeps one object; loading gives the default when none is kept.
    /// </summary>
    public interface IObjectStorage<T> where T : class
    {
        Task<T> LoadAsync(T defaultValue = null);

        Task SaveAsync(T instance);

        void Remove();
    }
}
