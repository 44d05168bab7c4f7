using Selviria.IoM.UIFramework;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace Selviria.IoM.UIFramework.Tests;

/// <summary>
/// One headless app per test run, holding the framework's resources as the app's App.xaml does.
/// </summary>
public sealed class UiApp
{
    public UiApp()
    {
        HeadlessPlatform.Start(() =>
        {
            var app = new Application();
            app.Resources.MergedDictionaries.Add(new AllResources());
            // MainPage is set so that overlays have a navigation with a modal stack to push onto.
            app.MainPage = new ContentPage { Title = "Home" };
            return app;
        });
    }

    /// <summary>
    /// This runs func on the headless main loop and hands its result back to the calling thread.
    /// </summary>
    public T OnMain<T>(Func<T> func) => HeadlessPlatform.MainLoop.Invoke(func);

    /// <summary>
    /// The action is wrapped as a function so it goes through the same Invoke.
    /// </summary>
    public void OnMain(Action action) => HeadlessPlatform.MainLoop.Invoke(() => { action(); return true; });

    public void WaitForIdle() => HeadlessPlatform.MainLoop.WaitForIdle(TimeSpan.FromMilliseconds(400), TimeSpan.FromSeconds(10));
}

/// <summary>
/// xUnit creates one UiApp for every class marked with this collection and runs those classes one
/// after another.
/// </summary>
[CollectionDefinition(nameof(UiApp))]
public sealed class UiAppCollection : ICollectionFixture<UiApp>
{
}
