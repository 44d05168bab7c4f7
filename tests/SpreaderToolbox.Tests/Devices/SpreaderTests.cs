using CommunityToolkit.Mvvm.Input;
using Plugin.BLE;
using Plugin.BLE.Spreader;
using Prism.Ioc;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.ProductDatabase;
using Selviria.IoM.ProductDatabase.Configuration;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.Calculation;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Models.State;
using SpreaderToolbox.ProductDatabase;
using SpreaderToolbox.ProductDatabase.Mappings;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.Features;
using SpreaderToolbox.ViewModels.BluetoothFolder;
using SpreaderToolbox.ViewModels.DiaryFolder;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace SpreaderToolbox.Tests.Devices;

/// <summary>
/// The Bluetooth jobs of the app against the simulated spreader (its CAN2BT gateway and the machine behind it) in
/// range of this machine's radio: connecting from the Bluetooth page, sending a spread setting from the spread-setting
/// page, and a link that drops.
/// </summary>
public sealed class SpreaderTests : IAsyncLifetime
{
    private readonly ToolboxApp app = ToolboxApp.Instance;
    private SimulatedSpreader spreader = null!;
    private Xamarin.Forms.Internals.IPlatformServices platform = null!;

    private T Resolve<T>() => (T)app.Container.Resolve(typeof(T));

    public async Task InitializeAsync()
    {
        ToolboxApp.PlatformInitializer.Bluetooth = true;
        // As a phone head does: Forms' DependencyService resolves from the app's container (the connection wizard's view resolves its services so).
        Xamarin.Forms.Internals.DependencyResolver.ResolveUsing(type => ((IContainerRegistry)app.Container).IsRegistered(type) ? app.Container.Resolve(type) : null);
        // The connection steps are the phone's: this device plays Android, as the host does.
        platform = Device.PlatformServices;
        Device.PlatformServices = AndroidServices.Over(platform);
        await Resolve<IFeatureService>().Initialize();
        spreader = SimulatedSpreader.Register();
    }

    public async Task DisposeAsync()
    {
        await Resolve<IBluetoothService>().CancelConnection();
        await Resolve<IConnectionReferenceRepository>().ClearAllConnections();
        CrossBluetoothLE.Current.Adapter.RemovePeripheral(spreader.Id);
        spreader.Dispose();
        ToolboxApp.PlatformInitializer.Bluetooth = false;
        Device.PlatformServices = platform;
        Xamarin.Forms.Internals.DependencyResolver.ResolveUsing(type => null);
        await Resolve<IFeatureService>().Initialize();
    }

    private async Task<Page> Open(string page)
    {
        var result = await app.OnMain(() => Resolve<INavigationStackService>().NavigateTo("/" + page));
        Assert.True(result.Success, result.Exception?.ToString());
        Idle();
        return Screen.TopPage;
    }

    private static void Idle() => HeadlessPlatform.MainLoop.WaitForIdle(TimeSpan.FromMilliseconds(200), TimeSpan.FromSeconds(10));

    private static async Task Until(Func<bool> condition, string what)
    {
        for (var i = 0; i < 150 && !condition(); i++)
            await Task.Delay(100);
        Assert.True(condition(), what);
    }

    /// <summary>As a person does: the Bluetooth page's connect button, then the wizard's steps until it is connected.</summary>
    private async Task<BluetoothPageViewModel> Connect()
    {
        await Open("BluetoothPage");
        Screen.Tap("Ble establish connection");
        for (var i = 0; i < 150 && Screen.Find("Continue session") == null; i++)
        {
            try { Screen.Tap("Continue"); } catch (InvalidOperationException) { } // a step still at work
            await Task.Delay(100);
        }
        Screen.Tap("Continue session");
        Idle();
        return (BluetoothPageViewModel)(await Open("BluetoothPage")).BindingContext;
    }

    [Fact]
    public async Task The_Bluetooth_page_connects_to_the_spreader()
    {
        var bluetooth = await Connect();

        Assert.IsAssignableFrom<IConnected>(Resolve<IConnectionReferenceRepository>().Connections.Single().Target);
        Assert.True(bluetooth.isConnected);
        Assert.Equal("SELVIRIA_SPREADER", bluetooth.bluetoothName);
    }

    [Fact]
    public async Task A_spread_setting_sent_from_the_spread_setting_page_is_held_by_the_spreader_with_its_product_active()
    {
        await Connect();
        var kas = new AppFilterElement { name = "KAS 27% N", acWinkel50 = 55, kdMittel = 3.4, weight1L = 1.02, massAma = 1, acWeite50 = 29, calFactor = 1.0 };
        var diary = new Diary
        {
            machineProfile = new MachineProfile { unitType = "METRIC", spreader = new Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.Spreader { machineType = "ZATS", settingsMachineType = "ZATS", configuration = new() } },
            materialFavorite = new MaterialFavorite { appFilterElement = kas },
            spreadVolumne = 300,
            workingSpeed = 12
        };
        diary.initialSpreadSetting = await Resolve<ISpreadSettingCalculationService>().GenerateSpreadSetting(kas, diary, new Disc { type = "VG8" }, 18);
        // A user who signed in once has the diary unlocked.
        await app.OnMain(() => Resolve<IPropertyService>().StoreBoolValue("feature_hiding_unlocked", true));
        var state = Resolve<IDiaryStateService>();
        state.diaryState = new DiaryState(diary);
        state.CreateDiary();
        var page = (SpreadSettingPageViewModel)(await Open("SpreadSettingPage")).BindingContext;
        Assert.True(page.BleVisible);

        var send = app.OnMain(() => ((IAsyncRelayCommand)page.SetSettingCommand).ExecuteAsync(null));
        // The page tells how the transfer went (alerts other pages left open are answered along).
        string Told() => HeadlessPlatform.PendingDialogs.LastOrDefault(d => d.Contains(AppResources.BleSentSuccessfull) || d.Contains(AppResources.BleSentNotSuccessfull) || d.Contains(AppResources.ArgusXTSettingsInvalidValuesMessage));
        await Until(() => Told() != null, "the page tells how the transfer went");
        Assert.Contains(AppResources.BleSentSuccessfull, Told());
        while (HeadlessPlatform.PendingDialogs.Count > 0)
            HeadlessPlatform.Answer("accept");
        await send.WaitAsync(TimeSpan.FromSeconds(30));

        // What the machine answers now, read over the link: each product the page sent (a value sent again is held once), the first one active.
        // A product's values are awaited together; on a busy test machine the simulated link takes longer than a phone's.
        var section = Resolve<IConfigurationCollection>().GetSection<IProductDatabaseConfigurationSection>();
        var timeout = section.Timeout;
        section.Timeout = TimeSpan.FromSeconds(10);
        try
        {
            var sent = Resolve<ProductPropertyMapping>().Map(new MappingInput(page.SpreadSetting, page.Diary), BleSyncOptions.DONT_INCLUDE_PROPERTIES);
            var database = Resolve<IProductDatabaseService>();
            foreach (var product in sent.Additional.Prepend(sent.Primary))
                Assert.Equal(Values(product), Values(await database.GetProduct(product.Id)));
            var held = (await database.ReadIndex()).InfoFor(sent.Primary.Id).Products;
            Assert.True(held.Single(p => p.Id == sent.Primary.Id).IsActive);
        }
        finally
        {
            section.Timeout = timeout;
        }
    }

    private static IEnumerable<string> Values(Selviria.IoM.ProductDatabase.ObjectModel.IProduct product) =>
        product.Properties.Select(p => $"{p.Key}={Convert.ToHexString(p.Value.Span)}").Order();

    [Fact]
    public async Task A_link_the_spreader_drops_is_seen_by_the_app()
    {
        var quality = (await Connect()).connectionQualityViewModel;
        var shown = new List<ConnectionQualityState>();
        quality.PropertyChanged += (s, e) => { lock (shown) shown.Add(quality.State); };

        CrossBluetoothLE.Current.Adapter.LoseConnection(spreader.Id);

        await Until(() => { lock (shown) return shown.Contains(ConnectionQualityState.CONNECTING) || shown.Contains(ConnectionQualityState.DISCONNECTED); }, "the Bluetooth page shows the link lost");
    }

    /// <summary>The headless platform's services, reporting Android as the runtime platform.</summary>
    public class AndroidServices : System.Reflection.DispatchProxy
    {
        private Xamarin.Forms.Internals.IPlatformServices inner = null!;

        public static Xamarin.Forms.Internals.IPlatformServices Over(Xamarin.Forms.Internals.IPlatformServices inner)
        {
            var proxy = Create<Xamarin.Forms.Internals.IPlatformServices, AndroidServices>();
            ((AndroidServices)(object)proxy).inner = inner;
            return proxy;
        }

        protected override object? Invoke(System.Reflection.MethodInfo? method, object?[]? args) =>
            method!.Name == "get_RuntimePlatform" ? Device.Android : method.Invoke(inner, args);
    }
}
