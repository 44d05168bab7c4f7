/*
 * Prism module that registers the mandatory-update services and the platform version helpers as
 * singletons. Once the container is built, it starts a version check against an endpoint that may
 * show a dialog.
 */
using Nito.AsyncEx;
using Plugin.LatestVersion;
using Plugin.LatestVersion.Abstractions;
using Prism.Ioc;
using Prism.Modularity;
using SpreaderToolbox.Models.Intern.MandatoryUpdate;
using Xamarin.Essentials.Implementation;

namespace SpreaderToolbox.MandatoryUpdates
{
    public sealed class MandatoryUpdateModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IMandatoryUpdateRestService, MandatoryUpdateRestService>();
            containerRegistry.RegisterSingleton<IMandatoryUpdateService, MandatoryUpdateService>();
            // The factory hands out the plugin's shared instance instead of letting the container
            // construct one.
            containerRegistry.RegisterSingleton<ILatestVersion>(() => CrossLatestVersion.Current);
            containerRegistry.RegisterSingleton<Xamarin.Essentials.Interfaces.IVersionTracking, VersionTrackingImplementation>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // The task is not awaited, so module initialization goes on without waiting for the
            // endpoint.
            containerProvider.Resolve<IMandatoryUpdateService>().RequestVersionCheckFromEndpointAndShowDialog().Ignore();
        }
    }
}
