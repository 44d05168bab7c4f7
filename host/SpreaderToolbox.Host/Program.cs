// Stands in for the phone that starts the app and for a person's touches: starts App on the headless platform, then
// reads commands from standard input, one a line, and prints the page on top after each.
//   --data DIR            the app's data folder (default: SpreaderToolbox under the user's local data)
//   --environment NAME    the servers the app calls (LOCAL: the stand-in servers on this machine)
//   --camera FILE         the image the camera and the QR scanner see
//   --spreader            puts the simulated spreader in range of the Bluetooth radio
// Commands: tap TEXT | enter FIELD TEXT | toggle TEXT | back | menu | swipe left|right | alert accept|cancel|BUTTON | cmd NAME [ARG] | sleep | resume | quit
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.BLE.Spreader;
using SpreaderToolbox.API;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xamarin.Forms.Internals;

namespace SpreaderToolbox.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string Option(string name) => args.SkipWhile(a => a != "--" + name).Skip(1).FirstOrDefault();

            var data = Xamarin.Essentials.FileSystem.AppDataDirectory = Path.GetFullPath(Option("data") ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SpreaderToolbox"));
            // A phone keeps an app's folders in its own sandbox: the user folders the app asks for (documents, local data) lie in the data folder.
            foreach (var (name, folder) in new[] { ("HOME", ""), ("XDG_DATA_HOME", ".local/share"), ("XDG_CONFIG_HOME", ".config"), ("XDG_DOCUMENTS_DIR", "Documents") })
                Environment.SetEnvironmentVariable(name, Directory.CreateDirectory(Path.Combine(data, folder)).FullName);
            // A phone always runs under a region's culture, never the invariant one of a machine with LANG=C.
            if (CultureInfo.CurrentCulture.Equals(CultureInfo.InvariantCulture))
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-GB");
            // The app's own steps tell Android and iOS apart (e.g. the Bluetooth connection steps): this head plays Android.
            HeadlessPlatform.Init(Device.Android);
            if (Option("environment") is string environment)
                ApiStorage.SetEnvironment(System.Enum.Parse<SpreaderEnvironment>(environment, true));
            if (Option("camera") is string camera)
                ZXing.Mobile.FileCamera.ImageFile = Path.GetFullPath(camera);
            if (args.Contains("--spreader"))
                SimulatedSpreader.Register();

            Screen.IconTables = new[] { typeof(Selviria.IoM.UIFramework.Icons) };
            var app = (App)HeadlessPlatform.Start(() => new App(new PlatformInitializer()));
            // Forms' DependencyService resolves from the app's container, as Prism sets it up for a head that asks (the BLE connection view resolves its services so).
            DependencyResolver.ResolveUsing(type => ((Prism.Ioc.IContainerRegistry)app.Container).IsRegistered(type) ? app.Container.Resolve(type) : null);
            Show();
            for (string line; (line = Console.ReadLine()) != null;)
            {
                var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                Console.WriteLine("> " + line.Trim());
                var rest = words.Length > 1 ? words[1].Trim() : "";
                try
                {
                    switch (words[0].ToLowerInvariant())
                    {
                        case "tap": Screen.Tap(rest); break;
                        case "enter": Enter(rest); break;
                        case "toggle": Screen.Toggle(rest); break;
                        case "back": Screen.Back(); break;
                        case "menu": Screen.Menu(); break;
                        case "swipe": Screen.Swipe(rest switch { "left" => true, "right" => false, _ => throw new ArgumentException("swipe left or swipe right") }); break;
                        case "alert":
                            if (HeadlessPlatform.PendingDialogs.Count == 0)
                                throw new InvalidOperationException("no alert is open");
                            HeadlessPlatform.Answer(rest);
                            break;
                        case "cmd": Command(rest); break;
                        case "sleep": HeadlessPlatform.MainLoop.Invoke(() => { app.SendSleep(); return 0; }); break;
                        case "resume": HeadlessPlatform.MainLoop.Invoke(() => { app.SendResume(); return 0; }); break;
                        case "quit": return;
                        default: throw new InvalidOperationException($"unknown command '{words[0]}'");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex is InvalidOperationException || ex is ArgumentException || ex is FormatException || ex is NotSupportedException ? $"[nothing done] {ex.Message}" : $"[error] {ex}");
                }
                Show();
            }
        }

        /// <summary>Prints the page on top once the main thread has settled.</summary>
        static void Show()
        {
            HeadlessPlatform.MainLoop.WaitForIdle(TimeSpan.FromMilliseconds(500), TimeSpan.FromSeconds(20));
            Console.WriteLine(Screen.Render());
            Console.WriteLine();
        }

        /// <summary>FIELD TEXT: the field by its placeholder, label or position (1 = first field); a FIELD with spaces in quotes.</summary>
        static void Enter(string rest)
        {
            var quoted = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : -1;
            var field = quoted > 0 ? rest.Substring(1, quoted - 1) : rest.Split(' ')[0];
            var text = rest.Substring(quoted > 0 ? quoted + 1 : field.Length).Trim();
            Screen.Enter(field, text);
        }

        /// <summary>NAME [ARG]: runs the shown page's view-model command NAME (or NAMECommand), ARG made the command's type.</summary>
        static void Command(string rest)
        {
            var words = rest.Split(' ', 2);
            HeadlessPlatform.MainLoop.Invoke(() =>
            {
                var context = Screen.TopPage?.BindingContext;
                var property = context?.GetType().GetProperties().FirstOrDefault(p => typeof(ICommand).IsAssignableFrom(p.PropertyType) &&
                    (string.Equals(p.Name, words[0], StringComparison.OrdinalIgnoreCase) || string.Equals(p.Name, words[0] + "Command", StringComparison.OrdinalIgnoreCase)));
                if (!(property?.GetValue(context) is ICommand command))
                    throw new InvalidOperationException($"the page has no command '{words[0]}'");
                var type = command.GetType().GetGenericArguments().FirstOrDefault();
                object argument = words.Length > 1 && type != null ? TypeDescriptor.GetConverter(type).ConvertFromInvariantString(words[1]) : words.ElementAtOrDefault(1);
                if (!command.CanExecute(argument))
                    throw new InvalidOperationException($"'{property.Name}' can't run now");
                command.Execute(argument);
                return 0;
            });
        }
    }
}
