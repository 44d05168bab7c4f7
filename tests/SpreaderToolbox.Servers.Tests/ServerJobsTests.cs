using System.Diagnostics;
using System.Globalization;
using Prism.Ioc;
using Selviria.IoM.AppFramework.Authentication.Exceptions;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.EasyMix;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.Calculation;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Models.State;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services;
using SpreaderToolbox.Services.EasyMix;
using SpreaderToolbox.Services.MachineProfileCreation;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Entities;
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
        // The trailing separator is trimmed so that GetFileName yields the last folder name
        // instead of an empty string.
        var bin = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
        var root = new DirectoryInfo(bin);
        // Walks up from the test output until a folder holding stubs/Backend is found; past the
        // file system root, root becomes null and the next check throws.
        while (!Directory.Exists(Path.Combine(root.FullName, "stubs", "Backend")))
            root = root.Parent!;
        // The backend is taken from the same configuration and target framework folders as this
        // test output, the last two parts of bin.
        var dll = Path.Combine(root.FullName, "stubs", "Backend", "bin", Path.GetFileName(Path.GetDirectoryName(bin))!, Path.GetFileName(bin), "Backend.dll");
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Path.GetDirectoryName(dll)! };
        // A new temporary data directory per run, so no stored state carries over; ArgumentList
        // quotes paths that contain spaces.
        foreach (var argument in new[] { dll, "--data", Directory.CreateTempSubdirectory().FullName })
            start.ArgumentList.Add(argument);
        process = Process.Start(start)!;
        // Standard output is drained so the child process cannot stall on a full pipe.
        process.OutputDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        // Standard error is collected for the message thrown if the backend stops.
        var error = process.StandardError.ReadToEndAsync();
        using var client = new HttpClient();
        for (var i = 0; ; i++)
        {
            try
            {
                // Any HTTP answer, whatever its status, means the server is up; only a failed
                // connection throws.
                client.GetAsync(LocalEndpoints.Api + "toolbox/api/basic-sync?language=de").Wait();
                return;
            }
            catch (AggregateException) when (i < 300 && !process.HasExited)
            {
                Thread.Sleep(100);
            }
            catch (AggregateException) when (process.HasExited)
            {
                // error.Result completes because the stream closes once the process has exited.
                throw new InvalidOperationException("the backend stopped: " + error.Result);
            }
        }
    }

    /// <summary>
    /// Kills the whole process tree, not only the dotnet host.
    /// </summary>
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

    /// <summary>
    /// Services are resolved on the app's main thread.
    /// </summary>
    private T Resolve<T>() => app.OnMain(() => app.Container.Resolve<T>());

    [Fact]
    public async Task The_test_user_logs_in_and_wrong_credentials_are_refused()
    {
        var login = Resolve<IAuthenticationServiceWrapper>();
        // The wrong password is tried first; the correct login must still succeed after it.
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

    /// <summary>A new profile of the machine type with the discs the server offers for it, as the wizard's first steps leave it.</summary>
    private async Task<MachineProfile> WizardProfile(string machineType, string name)
    {
        var profile = new MachineProfile
        {
            unitType = "metric", workingWidths = new List<double> { 18 },
            spreader = new Spreader { machineType = machineType, settingsMachineType = machineType, name = name },
        };
        // The profile gets exactly the discs the server offers for its machine type.
        profile.spreader.discs = (await Resolve<IMachineProfileService>().GetAvailableSpreaderDiscs(profile, true)).Select(d => d.disc).ToList();
        return profile;
    }

    [Fact]
    public async Task The_wizard_records_the_boundary_system_and_features_the_machine_type_offers()
    {
        var wizard = Resolve<IMachineProfileService>();
        var profile = await WizardProfile("ZAX", "Wizard ZA-X");

        var systems = (await wizard.GetBoundarySpreaderSystems(profile)).ToList();
        // The order of the systems is part of the expectation; systems[0] is the limiter.
        Assert.Equal(new[] { AppResources.Limiter, AppResources.ZAXTeleQuick, AppResources.NoSystemAvailable }, systems.Select(s => s.Name));
        profile = await wizard.SaveBoundarySpreaderSystem(profile, systems[0]);
        var features = (await wizard.GetAvailableFeatures(profile)).Where(f => f.Name == AppResources.BorderSpreadDeflector).ToList();
        profile = await wizard.SaveFeatures(profile, features);
        profile = await wizard.FinishProfileCreationProcess(profile);

        var configuration = (await Resolve<IMachineProfileRepository>().GetOneById(profile.id)).spreader.configuration;
        // Only the limiter and the deflector were chosen, yet electronicSliderControl is expected
        // true and borderSpreadDisc false.
        Assert.Equal((true, false, true, true), (configuration.limiter, configuration.borderSpreadDisc, configuration.borderSpreadDeflector, configuration.electronicSliderControl));
    }

    [Fact]
    public async Task A_working_width_edited_on_a_stored_profile_is_kept()
    {
        var profiles = Resolve<IMachineProfileRepository>();
        var stored = await profiles.CreateProfile(await WizardProfile("ZATS", "Width edit"));

        // The stored copy is read back and edited, not the object that was passed to
        // CreateProfile.
        var edited = await profiles.GetOneById(stored.id);
        edited.workingWidths = new List<double> { 18, 24 };
        Assert.NotNull(await profiles.UpdateProfile(edited));

        Assert.Equal(new List<double> { 18, 24 }, (await profiles.GetOneById(stored.id)).workingWidths);
    }

    [Fact]
    public async Task Entering_the_machine_number_of_the_servers_diary_stores_its_profile_and_diary()
    {
        // The serial number has to match the machine of the server's demo diary.
        Assert.True(await Resolve<IDownloadMachineProfileService>().DownloadMachineProfile(new MachineNumber("ZTS1234567")));

        var profile = (await Resolve<IMachineProfileRepository>().GetMachineProfiles()).Single(p => p.spreader.serialNumber == "ZTS1234567");
        // The downloaded profile also becomes the one the property service returns.
        Assert.Equal(profile.id, Resolve<IPropertyService>().LoadProfiles());
        Assert.Contains(Resolve<IDiaryService>().GetDiaries(), d => d.machineProfile.id == profile.id && d.name == "Demo diary");
    }

    [Fact]
    public async Task Two_downloaded_fertilisers_mix_into_a_blend()
    {
        var profile = await Resolve<IMachineProfileRepository>().CreateProfile(await WizardProfile("ZATS", "Mix"));
        await Resolve<ISynchronizationService>().TriggerSynchronizationAsync();
        var fertilisers = (await Resolve<IAppFilterElementService>().GetAppFilterElements(profile.id)).ToList();

        // Two that the EasyMix pickers offer (a throwing width of at least 9 m), one to one: both count in the blend.
        var mix = new EasymixState(null, "DE");
        // The or belongs to the is pattern, so the width bound of 9 m applies to both names.
        mix.Master.appFilterMixComponents = fertilisers.Where(f => f.acWeite50 >= 9 && f.name is "KAS 27% N" or "Harnstoff 46% N")
            .Select(f => f.ToAppFilterMixComponent(1)).ToList();
        Resolve<IEasyMixService>().PreCalculateMixData(mix);

        Assert.Equal(2, mix.mixDatas.Count);
        Assert.True(mix.Master.acWeite50 >= 9);
    }

    [Fact]
    public async Task A_ZA_X_slider_position_is_calculated_from_the_synced_factors()
    {
        await Resolve<ISynchronizationService>().TriggerSynchronizationAsync(SynchronizationModeRequest.Debug);

        // 300 kg/ha at 18 m and 12 km/h.
        var setting = await Resolve<ISpreadSettingCalculationService>().CreateManualSliderPosition(new SpreadSetting { calFactor = 1.0 }, "ZAX", 12, 18, 300, false);

        // A valid position requires the slider factors from the sync above.
        Assert.True(setting.manualSliderPosition.isValid);
    }
}
