/*
 * Exposes the current ArgusXTState and accepts visibility updates from callers.
 */
using SpreaderToolbox.ArgusXTOnline.Lifecycle.Models;

namespace SpreaderToolbox.ArgusXTOnline.Lifecycle.Services
{
    public interface IArgusXTLifecycleService
    {
        ArgusXTState State { get; }
        
        void UpdateArgusXTVisibility(bool visible);
    }
}
