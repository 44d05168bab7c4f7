/*
 * With no country filter stored, sync prepares no countries from the preferred ones and the
 * profile page shows none enabled. The test then switches the "de" entry on, runs the left image
 * command, and waits until the stored user setting's filter holds "de".
 */
using SpreaderToolbox.Core.Models;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Remote;
using SpreaderToolbox.ViewModels.BluetoothFolder;
using SpreaderToolbox.Views.BluetoothFolder;

namespace SpreaderToolbox.Tests.Views;

/// <summary>
/// The user profile page stores the countries switched on when the user goes back.
/// </summary>
public class UserProfileTests
{
    private readonly SharedToolbox toolbox = SharedToolbox.Instance;

    [Fact]
    public async Task Without_a_stored_country_filter_sync_asks_for_no_country_and_back_stores_one_switched_on()
    {
        var properties = toolbox.Resolve<IPropertyService>();
        await toolbox.App.OnMain(() => properties.StoreUserSetting(new UserSetting { CountryFilter = null }));
        Assert.Empty(SyncApi.PrepareCountries(toolbox.Resolve<ICultureInfoService>().PreferredCountries));
        var profile = Assert.IsType<UserProfilePageViewModel>((await toolbox.Open("/NavigationPage/" + nameof(UserProfilePage))).BindingContext);
        Assert.DoesNotContain(profile.countries, country => country.Enabled);

        toolbox.App.OnMain(() =>
        {
            profile.countries.Single(country => country.Country == "de").Enabled = true;
            // The left image command is the way back; the filter is stored then, so the wait below
            // polls the stored setting rather than the view model.
            profile.LeftImageCommand.Execute(null);
            return true;
        });

        toolbox.Until(() => properties.LoadUserSetting()?.CountryFilter?.Contains("de") == true);
    }
}
