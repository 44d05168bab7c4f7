/*
 * Exposes the current app state as an AppState.
 */
using SpreaderToolbox.Enum;

namespace SpreaderToolbox.Services.AppLifecycle
{
	public interface IAppLifecycleService
    {
        AppState State { get; }
    }
}
