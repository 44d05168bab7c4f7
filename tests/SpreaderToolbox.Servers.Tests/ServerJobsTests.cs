using System.Diagnostics;
using System.Globalization;
using Prism.Ioc;
using Selviria.IoM.AppFramework.Authentication.Exceptions;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Tests.Servers;

/// <summary>
/// The stand-in servers (stubs/Backend, built with this project) started on loopback at the app's LOCAL ports.
/// </summary>
public sealed class LocalBackend : IDisposable
{
    private readonly Process process;

    public LocalBackend()
    {
        var bin = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
        var root = new DirectoryInfo(bin);
        while (!Directory.Exists(Path.Combine(root.FullName, "stubs", "Backend")))
            root = root.Parent!;
        var dll = Path.Combine(root.FullName, "stubs", "Backend", "bin", Path.GetFileName(Path.GetDirectoryName(bin))!, Path.GetFileName(bin), "Backend.dll");
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Path.GetDirectoryName(dll)! };
        foreach (var argument in new[] { dll, "--data", Directory.CreateTempSubdirectory().FullName })
            start.ArgumentList.Add(argument);
        process = Process.Start(start)!;
        process.OutputDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        var error = process.StandardError.ReadToEndAsync();
        using var client = new HttpClient();
        for (var i = 0; ; i++)
        {
            try
            {
                client.GetAsync(LocalEndpoints.Api + "toolbox/api/basic-sync?language=de").Wait();
                return;
            }
            catch (AggregateException) when (i < 300 && !process.HasExited)
            {
                Thread.Sleep(100);
            }
            catch (AggregateException) when (process.HasExited)
            {
                throw new InvalidOperationException("the backend stopped: " + error.Result);
            }
        }
    }

    public void Dispose() => process.Kill(true);
}

/// <summary>
/// The app's jobs that reach its servers, through the started app's own services, against the stand-in servers.
/// </summary>
public class ServerJobsTests : IClassFixture<LocalBackend>
{
    private readonly ToolboxApp app = ToolboxApp.Instance;

    // A phone runs in its user's language and region (this machine's LANG=C gives the invariant culture, which has no country).
    public ServerJobsTests() => CultureInfo.CurrentCulture = new CultureInfo("de-DE");

    private T Resolve<T>() => app.OnMain(() => app.Container.Resolve<T>());

    [Fact]
    public async Task The_test_user_logs_in_and_wrong_credentials_are_refused()
    {
        var login = Resolve<IAuthenticationServiceWrapper>();
        await Assert.ThrowsAsync<AuthenticationFailedException>(() => login.LoginAsync("tester", "wrong"));

        await login.LoginAsync("tester", "spreader");
        Assert.Equal("tester", (await login.GetUserAsync())?.UserName);
        login.Logout();
    }

    [Fact]
    public async Task A_sync_stores_the_servers_basic_data()
    {
        await Resolve<ISynchronizationService>().TriggerSynchronizationAsync(SynchronizationModeRequest.Debug);

        Assert.Contains(await Resolve<ITranslationService>().GetTranslations(), t => t.key == "hint_granular");
    }

    [Fact]
    public async Task A_new_machine_profile_syncs_and_downloads_its_fertiliser_database()
    {
        var profile = await Resolve<IMachineProfileRepository>().CreateProfile(new MachineProfile
        {
            unitType = "metric", workingWidths = new List<double> { 24 },
            spreader = new Spreader { machineType = "ZATS", name = "Server test" },
        });

        await Resolve<ISynchronizationService>().TriggerSynchronizationAsync();

        Assert.Contains(await Resolve<IAppFilterElementService>().GetAppFilterElements(profile.id), f => f.name == "KAS 27% N");
    }
}
