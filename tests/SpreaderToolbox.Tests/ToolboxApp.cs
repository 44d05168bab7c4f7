using Prism.Ioc;
using Prism.Unity;
using Selviria.IoM.AppFramework.BLE.Permissions;
using Selviria.IoM.AppFramework.BLE.Precondition.PlatformSettings;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Hooking;
using Selviria.IoM.AppFramework.Core.Threading;
using SpreaderToolbox.API;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Services.Features;
using SpreaderToolbox.Services.System.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace SpreaderToolbox.Tests;

/// <summary>
/// The app as a phone starts it, headless, on this machine's servers (LOCAL), with a platform
/// initializer that registers what a platform head registers. One app for all tests.
/// </summary>
public sealed class ToolboxApp : App
{
    public static ToolboxApp Instance { get; } = Start();

    /// <summary>The page the start navigated to.</summary>
    public Page FirstPage { get; private set; }

    /// <summary>The registrations of the app's container that did not resolve right after the start, each with its reason.</summary>
    public List<string> Unresolved { get; private set; }

    public ToolboxApp() : base(new PlatformInitializer())
    {
    }

    public T OnMain<T>(Func<T> func) => HeadlessPlatform.MainLoop.Invoke(func);

    private static ToolboxApp Start()
    {
        var data = Directory.CreateTempSubdirectory().FullName;
        // A phone keeps the app's folders (documents, data) in its sandbox.
        Environment.SetEnvironmentVariable("HOME", data);
        foreach (var folder in new[] { "Documents", ".local/share" })
            Directory.CreateDirectory(Path.Combine(data, folder));
        Xamarin.Essentials.FileSystem.AppDataDirectory = data;
        HeadlessPlatform.Init();
        ApiStorage.SetEnvironment(SpreaderEnvironment.LOCAL);
        var app = (ToolboxApp)HeadlessPlatform.Start(() => new ToolboxApp());
        for (var i = 0; i < 100 && app.FirstPage == null; i++)
        {
            Thread.Sleep(50);
            app.FirstPage = app.OnMain(() => (app.MainPage as NavigationPage)?.CurrentPage ?? app.MainPage);
        }
        app.Unresolved = app.OnMain(() => ((UnityContainerExtension)app.Container).Instance.Registrations
            .Where(r => !r.RegisteredType.IsGenericTypeDefinition && !typeof(Page).IsAssignableFrom(r.RegisteredType))
            .Select(r =>
            {
                try { return app.Container.Resolve(r.RegisteredType, r.Name) == null ? $"{r.RegisteredType}: null" : null; }
                catch (Exception e) { return $"{r.RegisteredType}: {e.GetBaseException().Message}"; }
            })
            .Where(failure => failure != null).ToList());
        return app;
    }

    /// <summary>
    /// What a platform head registers: the platform, which features this device supports, and its
    /// notifications, keyboard, screen, signals and image encoder.
    /// </summary>
    internal sealed class PlatformInitializer : IPlatformInitializer, IPlatformFeatureService, INotificationManager, IKeyBoardService, IScreen, ISignalService, ImageConverter,
        IPlatformSettingsService, IBluetoothPermissionService
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IPlatform>(new TestPlatform());
            containerRegistry.RegisterInstance<IPlatformFeatureService>(this);
            containerRegistry.RegisterInstance<INotificationManager>(this);
            containerRegistry.RegisterInstance<IKeyBoardService>(this);
            containerRegistry.RegisterInstance<IScreen>(this);
            containerRegistry.RegisterInstance<ISignalService>(this);
            containerRegistry.RegisterInstance<ImageConverter>(this);
            containerRegistry.RegisterInstance<IPlatformSettingsService>(this);
            containerRegistry.RegisterInstance<IBluetoothPermissionService>(this);
        }

        /// <summary>This device has no Bluetooth, unless a test puts a radio in (and initializes the features again).</summary>
        public static bool Bluetooth { get; set; }

        public Task<bool> IsSupported(FeatureType featureType) => Task.FromResult(featureType != FeatureType.Bluetooth || Bluetooth);

        public event EventHandler NotificationReceived;

        public void Initialize() { }

        public int ScheduleNotification(string title, string message)
        {
            ReceiveNotification(title, message);
            return 1;
        }

        public void ReceiveNotification(string title, string message) => NotificationReceived?.Invoke(this, EventArgs.Empty);

        public void CloseKeyBoard() { }

        public string Version => "1.0";

        public void DoVibrateAndSoundSignalization(int count = 1, int delayInMs = 250) { }

        public byte[] ConvertImageToJpeg(byte[] imageData, float width, float height) => imageData;

        public Task<bool> RequestEnableServiceAsync(PlatformServiceName service) => Task.FromResult(true);

        public event EventHandler PermissionGranted { add { } remove { } }
        public bool PlatformNeedsToAskForPermission => false;
        public bool PlatformNeedsLocationService => false;
        public bool ArePermissionsGranted => true;
        public Task<bool> CheckAndRequestPermission() => Task.FromResult(true);
    }

    private sealed class TestPlatform : MainAndPoolSchedulerPair, IPlatform
    {
        public TestPlatform() : base(TaskScheduler.Default) { }

        public IHookRegistry Hooks { get; } = new HookRegistry();
    }
}
