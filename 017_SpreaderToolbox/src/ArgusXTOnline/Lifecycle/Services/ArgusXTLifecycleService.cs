/*
 * Derives the ArgusXT-specific state from the app-wide lifecycle state plus a visibility flag that
 * callers push in through UpdateArgusXTVisibility. The flag starts false, so until it is set the
 * service reports Foreground rather than ForegroundXTFocused while the app is in the foreground.
 */
using SpreaderToolbox.Enum;
using SpreaderToolbox.ArgusXTOnline.Lifecycle.Models;
using SpreaderToolbox.Services.AppLifecycle;

namespace SpreaderToolbox.ArgusXTOnline.Lifecycle.Services
{
    public class ArgusXTLifecycleService : IArgusXTLifecycleService
    {
        readonly IAppLifecycleService _lifecycleService;
        bool _visible;

        public ArgusXTLifecycleService(IAppLifecycleService lifecycleService)
        {
            _lifecycleService = lifecycleService;
        }

        public ArgusXTState State
        {
            get
            {
                // Background wins whatever the visibility; any AppState other than BACKGROUND or
                // FOREGROUND falls through to Foreground.
                switch (_lifecycleService.State, _visible)
                {
                    case (AppState.BACKGROUND, _): 
                        return ArgusXTState.Background;
                    case (AppState.FOREGROUND, false): 
                        return ArgusXTState.Foreground;
                    case (AppState.FOREGROUND, true): 
                        return ArgusXTState.ForegroundXTFocused;
                    default:
                        return ArgusXTState.Foreground;
                }
            }
        }

        public void UpdateArgusXTVisibility(bool visible)
        {
            _visible = visible;
        }
    }
}
