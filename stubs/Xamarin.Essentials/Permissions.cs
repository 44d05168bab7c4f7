// Stands in for Xamarin.Essentials Permissions: a request is answered as a user who grants it; what was granted stays
// granted for the run.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only two values here. Xamarin.Essentials also has Unknown (its zero value), Disabled and
    /// Restricted, so default(PermissionStatus) is Denied in this stub.
    /// </summary>
    public enum PermissionStatus { Denied, Granted }

    public class PermissionException : UnauthorizedAccessException
    {
    }

    public static class Permissions
    {
        static readonly ConcurrentDictionary<Type, PermissionStatus> granted = new ConcurrentDictionary<Type, PermissionStatus>();

        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() =>
                Task.FromResult(granted.TryGetValue(GetType(), out var status) ? status : PermissionStatus.Denied);

            public virtual Task<PermissionStatus> RequestAsync()
            {
                Console.WriteLine($"[permission] {GetType().Name}: granted");
                return Task.FromResult(granted[GetType()] = PermissionStatus.Granted);
            }

            public virtual bool ShouldShowRationale() => false;
        }

        public class Camera : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().ShouldShowRationale();
    }
}

namespace Xamarin.Essentials.Interfaces
{
    public interface IPermissions
    {
        Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Permissions.BasePermission, new();
        Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Permissions.BasePermission, new();
        bool ShouldShowRationale<TPermission>() where TPermission : Permissions.BasePermission, new();
    }
}

namespace Xamarin.Essentials.Implementation
{
    public class PermissionsImplementation : Interfaces.IPermissions
    {
        public Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Permissions.BasePermission, new() => Permissions.CheckStatusAsync<TPermission>();
        public Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Permissions.BasePermission, new() => Permissions.RequestAsync<TPermission>();
        public bool ShouldShowRationale<TPermission>() where TPermission : Permissions.BasePermission, new() => Permissions.ShouldShowRationale<TPermission>();
    }
}
