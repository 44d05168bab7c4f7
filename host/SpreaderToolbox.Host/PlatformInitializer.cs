// Stands in for the platform initializer of the phone head (Android/iOS): registers what the head provides and App
// resolves, each in its smallest working form for this machine (console, files, the Bluetooth stand-in's radio).
using System;
using System.Threading;
using System.Threading.Tasks;
using Prism.Ioc;
using Selviria.IoM.AppFramework.BLE.Permissions;
using Selviria.IoM.AppFramework.BLE.Precondition.PlatformSettings;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Hooking;
using Selviria.IoM.AppFramework.Core.Threading;
using SkiaSharp;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Services.Features;
using SpreaderToolbox.Services.System.Interfaces;
using Xamarin.Essentials;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms.Headless;

namespace SpreaderToolbox.Host
{
    public class PlatformInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IPlatform>(new HostPlatform(HeadlessPlatform.MainLoop.Invoke(TaskScheduler.FromCurrentSynchronizationContext)));
            containerRegistry.RegisterSingleton<IPlatformFeatureService, PlatformFeatureService>();
            containerRegistry.RegisterSingleton<INotificationManager, NotificationManager>();
            containerRegistry.RegisterSingleton<IKeyBoardService, KeyBoardService>();
            containerRegistry.RegisterSingleton<IScreen, AppScreen>();
            containerRegistry.RegisterSingleton<ISignalService, SignalService>();
            containerRegistry.RegisterSingleton<ImageConverter, JpegImageConverter>();
            containerRegistry.RegisterSingleton<IPlatformSettingsService, PlatformSettingsService>();
            containerRegistry.RegisterSingleton<IBluetoothPermissionService, BluetoothPermissionService>();
            containerRegistry.RegisterSingleton<IPreferences, PreferencesImplementation>();
        }
    }

    /// <summary>The main loop's scheduler and the pool; the hooks the setups trigger.</summary>
    public class HostPlatform : MainAndPoolSchedulerPair, IPlatform
    {
        public HostPlatform(TaskScheduler mainThreadScheduler) : base(mainThreadScheduler) { }

        public IHookRegistry Hooks { get; } = new HookRegistry();
    }

    /// <summary>Every feature runs here: Bluetooth goes through the Bluetooth stand-in's radio.</summary>
    public class PlatformFeatureService : IPlatformFeatureService
    {
        public Task<bool> IsSupported(FeatureType featureType) => Task.FromResult(true);
    }

    /// <summary>A notification is shown as a line on the console and received at once.</summary>
    public class NotificationManager : INotificationManager
    {
        private int lastId;

        public event EventHandler NotificationReceived;

        public void Initialize() { }

        public int ScheduleNotification(string title, string message)
        {
            ReceiveNotification(title, message);
            return Interlocked.Increment(ref lastId);
        }

        public void ReceiveNotification(string title, string message)
        {
            Console.WriteLine($"[notification] {title}: {message}");
            NotificationReceived?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Text comes from standard input: there is no on-screen keyboard to close.</summary>
    public class KeyBoardService : IKeyBoardService
    {
        public void CloseKeyBoard() { }
    }

    public class AppScreen : IScreen
    {
        public string Version => AppInfo.VersionString;
    }

    /// <summary>Vibration and sound as lines on the console, count times, delayInMs apart.</summary>
    public class SignalService : ISignalService
    {
        public void DoVibrateAndSoundSignalization(int count = 1, int delayInMs = 250) => Task.Run(async () =>
        {
            for (var i = 0; i < count; i++)
            {
                Console.WriteLine("[signal] vibrate + sound");
                await Task.Delay(delayInMs);
            }
        });
    }

    /// <summary>
    /// Encodes raw pixels (RGB, RGBA or grey, told apart by their length against width x height) as JPEG; an encoded
    /// image is decoded and scaled to width x height first.
    /// </summary>
    public class JpegImageConverter : ImageConverter
    {
        public byte[] ConvertImageToJpeg(byte[] imageData, float width, float height)
        {
            int w = (int)width, h = (int)height, channels = w * h > 0 ? imageData.Length / (w * h) : 0;
            SKBitmap bitmap;
            if (channels >= 1 && channels <= 4 && imageData.Length == w * h * channels)
            {
                bitmap = new SKBitmap(w, h, SKColorType.Rgba8888, SKAlphaType.Unpremul);
                var rgba = new byte[w * h * 4];
                for (int i = 0, j = 0; i < rgba.Length; i += 4, j += channels)
                {
                    rgba[i] = imageData[j];
                    rgba[i + 1] = imageData[channels >= 3 ? j + 1 : j];
                    rgba[i + 2] = imageData[channels >= 3 ? j + 2 : j];
                    rgba[i + 3] = channels == 4 ? imageData[j + 3] : (byte)255;
                }
                System.Runtime.InteropServices.Marshal.Copy(rgba, 0, bitmap.GetPixels(), rgba.Length);
            }
            else
            {
                using var decoded = SKBitmap.Decode(imageData);
                bitmap = decoded.Resize(new SKImageInfo(w, h), SKFilterQuality.Medium);
            }
            using (bitmap)
            using (var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 90))
                return data.ToArray();
        }
    }

    /// <summary>The machine's services (the radio, location, permissions) are on: a request finds them enabled.</summary>
    public class PlatformSettingsService : IPlatformSettingsService
    {
        public Task<bool> RequestEnableServiceAsync(PlatformServiceName service) => Task.FromResult(true);
    }

    /// <summary>This machine asks no runtime permission for Bluetooth and needs no location service for it.</summary>
    public class BluetoothPermissionService : IBluetoothPermissionService
    {
        public event EventHandler PermissionGranted { add { } remove { } }
        public bool PlatformNeedsToAskForPermission => false;
        public bool PlatformNeedsLocationService => false;
        public bool ArePermissionsGranted => true;
        public Task<bool> CheckAndRequestPermission() => Task.FromResult(true);
    }
}
