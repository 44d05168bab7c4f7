using Prism.Ioc;
using Prism.Navigation;
using Prism.Unity;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.CalibrationAid.Services;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace SpreaderToolbox.CalibrationAid.Tests;

public class CalibrationAidNavigationServiceTests
{
    /// <summary>The flow's first page and the slider page, which live in the app.</summary>
    private sealed class OperationSelectionPage : ContentPage { }

    private sealed class SliderPage : ContentPage, INavigatedAware
    {
        public string PageName { get; private set; }

        public void OnNavigatedFrom(INavigationParameters parameters) { }

        public void OnNavigatedTo(INavigationParameters parameters) => PageName = parameters.GetValue<string>("pageName");
    }

    private sealed class MemoryPreferences : IPreferences
    {
        private readonly Dictionary<string, object> values = new();
        public string Get(string key, string defaultValue) => values.TryGetValue(key, out var v) ? (string)v : defaultValue;
        public bool Get(string key, bool defaultValue) => values.TryGetValue(key, out var v) ? (bool)v : defaultValue;
        public void Set(string key, string value) => values[key] = value;
        public void Set(string key, bool value) => values[key] = value;
        public void Remove(string key) => values.Remove(key);
    }

    [Fact]
    public async Task FirstUseShowsTheSliderLeadingToTheFirstPageThenTheFirstPageOpens()
    {
        HeadlessPlatform.Start(() => new Application { MainPage = new NavigationPage(new ContentPage { Title = "Optimise" }) });
        var container = new UnityContainerExtension();
        container.RegisterForNavigation<OperationSelectionPage>("CalibrationAidOperationSelectionPage");
        container.RegisterForNavigation<SliderPage>("CalibrationAidFeatureSliderPage");
        var service = new CalibrationAidNavigationService(new PageNavigationService(container), new MemoryPreferences());
        Page Top() => HeadlessPlatform.MainLoop.Invoke(() => ((NavigationPage)Application.Current.MainPage).CurrentPage);

        await HeadlessPlatform.MainLoop.Invoke(service.GoToCalibrationAid);
        Assert.Equal("CalibrationAidOperationSelectionPage", Assert.IsType<SliderPage>(Top()).PageName);

        await HeadlessPlatform.MainLoop.Invoke(service.GoToCalibrationAid);
        Assert.IsType<OperationSelectionPage>(Top());
    }

    [Fact]
    public void TranslationsAreLoadedByKey()
    {
        Assert.Equal("Calibration aid", TranslationLoader.LoadCalibrationAidTranslation("CalibrationAid"));
    }
}
