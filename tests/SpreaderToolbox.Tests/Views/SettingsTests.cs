using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Selviria.IoM.UIFramework.ViewModels.Section;
using SpreaderToolbox.Core.Models;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Entities;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.ViewModels.SettingsFolder;
using SpreaderToolbox.ViewModels.SystemFolder;
using SpreaderToolbox.Views.SettingsFolder;
using SpreaderToolbox.Views.SystemFolder;
using Xamarin.Forms;

namespace SpreaderToolbox.Tests.Views;

/// <summary>
/// The crash report and analytics switches of the settings page are stored and read back; the spread-table countries chosen are kept;
/// the legal texts it lists show.
/// </summary>
public class SettingsTests
{
    /// <summary>
    /// The toolbox is one shared instance, so settings stored by one test are still there in the
    /// next. Each test therefore sets or captures the state it checks.
    /// </summary>
    private readonly SharedToolbox toolbox = SharedToolbox.Instance;

    [Fact]
    public async Task Switching_crash_reports_and_analytics_stores_the_choice()
    {
        var properties = toolbox.Resolve<IPropertyService>();
        var settings = Assert.IsType<SettingsPageViewModel>((await toolbox.Open("/NavigationPage/" + nameof(SettingsPage))).BindingContext);
        // The starting values are captured rather than assumed, because an earlier test may have
        // left either switch on. The assertions below check for a flip.
        var before = (settings.SendCrashReport, settings.SendAppAnalytics);
        // Exactly two switch cells are expected, crash reports and analytics, so the loop flips
        // each of them once.
        var switches = settings.SectionItems.OfType<SectionItemCellViewModel>().Where(cell => cell.CellType == SectionCellTrailingType.SWITCH).ToList();
        Assert.Equal(2, switches.Count);

        foreach (var cell in switches)
        {
            // Awaiting ExecuteAsync rather than calling Execute lets the stored values be read
            // right after the loop, with no waiting.
            await toolbox.App.OnMain(() => ((CommunityToolkit.Mvvm.Input.IAsyncRelayCommand)cell.SwitchCommand).ExecuteAsync(null));
        }

        Assert.Equal(!before.SendCrashReport, settings.SendCrashReport);
        Assert.Equal(!before.SendAppAnalytics, settings.SendAppAnalytics);
        // The page values are compared with what the property service loads back, so a value that
        // only changed in memory fails.
        Assert.Equal(settings.SendCrashReport, properties.LoadSendCrashReports());
        Assert.Equal(settings.SendAppAnalytics, properties.LoadSendAppAnalytics());
    }

    [Fact]
    public async Task Two_synced_countries_are_chosen_and_kept_as_the_country_filter()
    {
        var properties = toolbox.Resolve<IPropertyService>();
        // Starting from an empty filter makes the two countries chosen below the whole filter, so
        // its count can be exactly 2.
        await toolbox.App.OnMain(() => properties.StoreUserSetting(new UserSetting { CountryFilter = new() }));
        // What the sync stores: the countries the spread tables are served for.
        await toolbox.Resolve<IDatabaseRegistry>().GetOrOpen(ContentGroup.SpreadTableCountries)!.GetCollection<SpreadTableSupportedCountry>()
            .InsertBulkAsync(new[] { "DE", "FR", "PL" }.Select(code => new SpreadTableSupportedCountry { CountryCode = code }));
        var countries = Assert.IsType<SpreadTableSettingsPageViewModel>((await toolbox.Open("/NavigationPage/" + nameof(SpreadTableSettingsPage))).BindingContext);
        // The cells load after the page opens, so this waits until all three synced countries are
        // listed.
        toolbox.Until(() => countries.AvailableCellsOrdered.Count == 3);

        foreach (var name in new[] { "Germany", "France" })
        {
            // Cells are found by their shown country name, not by code; the assertion below pairs
            // "Germany" and "France" with DE and FR.
            var cell = toolbox.App.OnMain(() => countries.AvailableCellsOrdered.OfType<CheckboxViewModel>().Single(c => c.Title == name));
            // A tap on the row runs its toggled command.
            toolbox.App.OnMain(() => { cell.ToggledCommand.Execute(null); return true; });
            // Each selection is awaited before the next tap, so both toggles count.
            toolbox.Until(() => cell.IsSelected);
        }

        // Storing happens after the selection, so this waits for the filter to reach 2 entries
        // before reading it.
        toolbox.Until(() => properties.LoadUserSetting()?.CountryFilter?.Count == 2);
        // The stored order is not relied on; the codes are sorted before comparing.
        Assert.Equal(new[] { "DE", "FR" }, properties.LoadUserSetting().CountryFilter.OrderBy(code => code));
        // Active cells are ordered by title: France comes first although Germany was chosen first.
        Assert.Equal(new[] { "France", "Germany" }, countries.ActiveCellsOrdered.OfType<CheckboxViewModel>().Select(c => c.Title));
    }

    [Fact]
    public async Task Each_legal_page_shows_its_text()
    {
        foreach (var (type, title) in new[] { (LegalTextType.TERMS, "Conditions of use"), (LegalTextType.IMPRESS, "Imprint"), (LegalTextType.PRIVACY, "Privacy policy"), (LegalTextType.LICENSES, "Software licences") })
        {
            // The TEXT_TYPE navigation parameter chooses which legal text the page loads. Each
            // text is checked by its own heading.
            var page = await toolbox.Open("/NavigationPage/" + nameof(LegalTextPage), new Prism.Navigation.NavigationParameters { { "TEXT_TYPE", type } });

            Assert.Contains($"<h1>{title}</h1>", Assert.IsType<LegalTextPageViewModel>(page.BindingContext).Source.Html);
        }
    }
}
