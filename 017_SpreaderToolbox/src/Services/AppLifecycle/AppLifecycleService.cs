using SpreaderToolbox.Enum;
using Selviria.IoM.AppFramework.Core.Logging;
using Xamarin.Forms;
using SpreaderToolbox.Models.EventArguments;

namespace SpreaderToolbox.Services.AppLifecycle
{
    public class AppLifecycleService : IAppLifecycleService
    {
        public const string LOGTAG = "AppState";

        private readonly TaggedLogger _logger;

        public AppLifecycleService(IIoMLogger logger)
        {
            _logger = logger.WithTag(LOGTAG);

            if (Application.Current is App app)
            {
                app.AppStateChanged += OnAppStateChanged;
            }
            else
            {
                _logger.Error("Current application was not of type App. AppLifecycleService was unable to subscribe to lifecycle events.");
            }
        }

        private void OnAppStateChanged(object sender, AppStateChangedEventArgs e)
        {
            _logger.Information($"App state changed to {e.AppState}");
            State = e.AppState;
        }

        public AppState State { get; private set; }
    }
}
