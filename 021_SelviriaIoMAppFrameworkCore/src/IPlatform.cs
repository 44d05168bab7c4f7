using Selviria.IoM.AppFramework.Core.Hooking;
using Selviria.IoM.AppFramework.Core.Threading;

namespace Selviria.IoM.AppFramework.Core
{
    /// <summary>
    /// What a platform head hands to the framework: its main-thread and pool schedulers, and the
    /// hooks its setups trigger.
    /// </summary>
    public interface IPlatform : IMainAndPoolSchedulerPair
    {
        IHookRegistry Hooks { get; }
    }
}
