// Stands in for the Xamarin.Forms platform of a phone (Forms.Init and its platform services): Device platform services
// and device info, the system resources, the main-thread loop, the Application.Properties store, and alerts / action sheets shown as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Headless
{
    public static class HeadlessPlatform
    {
        static readonly object gate = new object();
        static readonly ConcurrentQueue<string> answers = new ConcurrentQueue<string>();
        static readonly List<Dialog> pending = new List<Dialog>();
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<NavigationPage, object> watched = new System.Runtime.CompilerServices.ConditionalWeakTable<NavigationPage, object>();

        public static MainLoop MainLoop { get; private set; }

        /// <summary>Sets up Xamarin.Forms for this machine, once; runtimePlatform is what Device.RuntimePlatform reports.</summary>
        public static void Init(string runtimePlatform = "Headless")
        {
            lock (gate)
            {
                if (MainLoop != null)
                    return;
                MainLoop = new MainLoop();
                Device.PlatformServices = new PlatformServices(MainLoop, runtimePlatform);
                Device.Info = new HeadlessDeviceInfo();
                // The idiom is always Phone here, whatever the machine, unlike Xamarin.Forms on a
                // device, which sets it from the device.
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                DependencyService.Register<IDeserializer, PropertiesFile>();
                MessagingCenter.Subscribe<Page, AlertArguments>(MainLoop, Page.AlertSignalName, (page, a) =>
                    Open(new Dialog(a.Title, a.Message, new[] { a.Accept, a.Cancel }, answer =>
                        a.SetResult(a.Accept != null && (Is(answer, "accept") || Is(answer, a.Accept))))));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(MainLoop, Page.ActionSheetSignalName, (page, a) =>
                    Open(new Dialog(a.Title, null, new[] { a.Destruction }.Concat(a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Cancel }),
                        answer => a.SetResult(Is(answer, "cancel") ? a.Cancel : answer))));
                MessagingCenter.Subscribe<Page, PromptArguments>(MainLoop, Page.PromptSignalName, (page, a) =>
                    Open(new Dialog(a.Title, a.Message, new[] { a.Accept, a.Cancel }, answer =>
                        a.SetResult(Is(answer, "cancel") || Is(answer, a.Cancel) ? null : answer))));
            }
        }

        /// <summary>Creates the app on the main thread and starts it, as a phone host does.</summary>
        public static Application Start(Func<Application> createApp)
        {
            Init();
            return MainLoop.Invoke(() =>
            {
                var app = createApp();
                app.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) app.MainPage?.SendDisappearing(); };
                app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Show(app.MainPage); };
                app.DescendantAdded += (s, e) => { if (e.Element is Page page) Watch(page); };
                app.ModalPushing += (s, e) => Watch(e.Modal);
                app.ModalPushed += (s, e) => e.Modal.SendAppearing();
                app.ModalPopped += (s, e) => e.Modal.SendDisappearing();
                Show(app.MainPage);
                app.SendStart();
                return app;
            });
        }

        /// <summary>A page put on screen: shown by the platform (so its alerts open) and appearing.</summary>
        static void Show(Page page)
        {
            if (page == null)
                return;
            Watch(page);
            page.SendAppearing();
        }

        /// <summary>Marks the page and the pages in it as shown and lays them out on the screen, sized again once laid out as a phone
        /// sizes a page more than once as it comes on screen; a navigation page's pushed and popped pages appear and disappear.</summary>
        static void Watch(Page page)
        {
            foreach (var shown in new[] { page }.Concat(((IElementController)page).Descendants().OfType<Page>()))
            {
                shown.IsPlatformEnabled = true;
                shown.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
                shown.ForceLayout();
                if (!(shown is NavigationPage nav) || watched.TryGetValue(nav, out _))
                    continue;
                watched.Add(nav, null);
                nav.Pushed += (s, e) =>
                {
                    var stack = nav.Navigation.NavigationStack;
                    if (stack.Count > 1)
                        stack[stack.Count - 2].SendDisappearing();
                    Watch(e.Page);
                    e.Page.SendAppearing();
                };
                nav.Popped += (s, e) => { e.Page.SendDisappearing(); nav.CurrentPage?.SendAppearing(); };
                nav.PoppedToRoot += (s, e) =>
                {
                    foreach (var popped in ((PoppedToRootEventArgs)e).PoppedPages)
                        popped.SendDisappearing();
                    nav.CurrentPage?.SendAppearing();
                };
            }
        }

        /// <summary>The alerts and action sheets waiting for an answer, oldest first, as text.</summary>
        public static IReadOnlyList<string> PendingDialogs
        {
            get { lock (gate) return pending.Select(d => d.ToString()).ToList(); }
        }

        /// <summary>
        /// Answers the oldest waiting alert ("accept", "cancel" or a button's text); with none waiting, the answer is
        /// kept for the next one that opens.
        /// </summary>
        public static void Answer(string answer)
        {
            Dialog dialog;
            lock (gate)
            {
                dialog = pending.FirstOrDefault();
                if (dialog == null)
                {
                    answers.Enqueue(answer);
                    return;
                }
                pending.RemoveAt(0);
            }
            Console.WriteLine($"[answer] {answer}");
            MainLoop.Post(() => dialog.Answer(answer));
        }

        static void Open(Dialog dialog)
        {
            Console.WriteLine(dialog);
            lock (gate)
            {
                if (!answers.TryDequeue(out var answer))
                {
                    pending.Add(dialog);
                    return;
                }
                Console.WriteLine($"[answer] {answer}");
                MainLoop.Post(() => dialog.Answer(answer));
            }
        }

        static bool Is(string answer, string text) => text != null && string.Equals(answer?.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase);

        sealed class Dialog
        {
            readonly string title, message;
            readonly string[] buttons;

            public Dialog(string title, string message, IEnumerable<string> buttons, Action<string> answer)
            {
                this.title = title;
                this.message = message;
                this.buttons = buttons.Where(b => b != null).ToArray();
                Answer = answer;
            }

            public Action<string> Answer { get; }

            public override string ToString() =>
                $"[alert] {title}{(string.IsNullOrEmpty(message) ? "" : ": " + message)} {string.Join(" ", buttons.Select(b => "[" + b + "]"))}";
        }

        sealed class PlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();
            readonly MainLoop loop;

            public PlatformServices(MainLoop loop, string runtimePlatform)
            {
                this.loop = loop;
                RuntimePlatform = runtimePlatform;
            }

            public bool IsInvokeRequired => !loop.IsMainThread;
            public string RuntimePlatform { get; }
            /// <summary>
            /// Always Light in this stub; on a phone it follows the system setting and can be Dark.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => loop.Post(action);
            public Ticker CreateTicker() => new MainLoop.LoopTicker(loop);
            public void StartTimer(TimeSpan interval, Func<bool> callback) => loop.StartTimer(interval, callback);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small or NamedSize.Caption => 12, NamedSize.Medium or NamedSize.Body or NamedSize.Subtitle => 16,
                NamedSize.Large => 20, NamedSize.Header => 96, NamedSize.Title => 24, _ => 14,
            };

            /// <summary>
            /// Every name gives Color.Default here, unlike the phone platforms, which map the names
            /// they know to system colours.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                return new MemoryStream(await response.Content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false));
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new Store(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "isolated"));

            /// <summary>
            /// Only prints the link, where a phone platform opens it in the browser.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine($"[browser] {uri.AbsoluteUri}");

            public void QuitApplication() => Console.WriteLine("[quit]");

            /// <summary>No native views here: a view is measured as one line of its text, 8 units a character, 20 high.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as InputView)?.Text ?? string.Empty;
                return new SizeRequest(new Size(Math.Min(widthConstraint, 8 * text.Length), Math.Min(heightConstraint, 20)));
            }
        }

        /// <summary>The app's own storage (image cache) in a folder under the app data folder.</summary>
        sealed class Store : IIsolatedStorageFile
        {
            readonly string root;

            public Store(string root) => Directory.CreateDirectory(this.root = root);

            string Full(string path) => Path.Combine(root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
        }

        /// <summary>The screen of Essentials' DeviceDisplay, upright.</summary>
        sealed class HeadlessDeviceInfo : DeviceInfo
        {
            static Xamarin.Essentials.DisplayInfo Display => Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;

            public HeadlessDeviceInfo() => CurrentOrientation = DeviceOrientation.Portrait;

            public override Size PixelScreenSize => new Size(Display.Width, Display.Height);
            public override Size ScaledScreenSize => new Size(Display.Width / Display.Density, Display.Height / Display.Density);
            public override double ScalingFactor => Display.Density;
        }

        /// <summary>The platform's text styles (Device.Styles) as a phone defines them.</summary>
        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var resources = new ResourceDictionary();
                foreach (var (key, size) in new[] { (Device.Styles.TitleStyleKey, 24.0), (Device.Styles.SubtitleStyleKey, 16.0), (Device.Styles.BodyStyleKey, 16.0),
                    (Device.Styles.CaptionStyleKey, 12.0), (Device.Styles.ListItemTextStyleKey, 16.0), (Device.Styles.ListItemDetailTextStyleKey, 14.0) })
                    resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
                return resources;
            }
        }
    }
}
