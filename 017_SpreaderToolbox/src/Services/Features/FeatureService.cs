/*
 * Finds feature-marked types in all loaded assemblies and decides whether opening a page must be
 * blocked by a dialog. Initialize reflects over every loaded assembly, asks the platform service
 * whether each marked type's feature is supported, and caches the result keyed by type. Features
 * and page lookups throw until that has run. ShowFeatureHidingIfRequired matches a page name
 * against the cached types' simple names. It returns true when it showed either the
 * Bluetooth-not-supported overlay or the login prompt, which tells the caller to cancel
 * navigation. A stored unlock flag keeps login-only features open once a user session has been
 * seen.
 */
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Services;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using SpreaderToolbox.ViewModels.DialogViewModels;
using Prism.Navigation;
using Prism;

namespace SpreaderToolbox.Services.Features
{
    public class FeatureService : IFeatureService 
    {
        private readonly IPlatformFeatureService platformFeatureService;
        private readonly IOverlayService dialogService;
        private readonly IAuthenticationServiceWrapper _authenticationServiceWrapper;
        private readonly IReportService reportService;
        private readonly IPropertyService _propertyService;
        /// <summary>
        /// Null until Initialize assigns it; it is then only replaced as a whole, so readers see
        /// either no mapping or a complete one.
        /// </summary>
        private IDictionary<Type, Feature> typeToFeatureMapping;
        private readonly Microsoft.Extensions.Logging.ILogger _logger;
        /// <summary>
        /// Persisted flag that, once true, lets login-required features open even without a current
        /// user session.
        /// </summary>
        private const string UNLOCKED_KEY = "feature_hiding_unlocked";

        public FeatureService(IPlatformFeatureService platformFeatureService, IOverlayService dialogService,
            IAuthenticationServiceWrapper authenticationServiceWrapper, IReportService reportService, ILoggerFactory loggerFactory,
            IPropertyService propertyService)
        {
            this.platformFeatureService = platformFeatureService;
            this.dialogService = dialogService;
            _authenticationServiceWrapper = authenticationServiceWrapper;
            this.reportService = reportService;
            _propertyService = propertyService;
            _logger = loggerFactory.CreateLogger(this);
        }

        private object typeToFeatureMappingLock = new object();
        /// <summary>
        /// Returns a fresh list of the cached features on each call, and throws ArgumentException
        /// before Initialize has assigned the mapping.
        /// </summary>
        public IList<Feature> Features
        {
            get
            {
                if (typeToFeatureMapping != null)
                {
                    return typeToFeatureMapping.Values.ToList();
                }
                throw new ArgumentException(
                    "FeatureService: Please call Initialize first to use Features.");
            }
        }

        /// <summary>
        /// Must complete before Features or ShowFeatureHidingIfRequired are used. Each marked type
        /// is awaited one after another against the platform service, so the time taken grows with
        /// the number of marked types.
        /// </summary>
        public async Task Initialize()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            List<Type> typeList = new List<Type>();
            foreach (var assembly in assemblies)
            {
                // GetTypes can throw for an assembly whose types cannot all be loaded; the
                // exception is reported and that assembly is skipped so the remaining assemblies
                // are still scanned.
                try
                {
                    // The true argument also picks up types that inherit the attribute from a base
                    // class.
                    var types = assembly.GetTypes()
                        .Where(t => t.IsDefined(typeof(FeatureAttribute), true));
                    if (types.Any())
                        typeList.AddRange(types);
                }
                catch (Exception e)
                {
                    reportService.SendCrashReport(e);
                }
            }

            var mappings = new Dictionary<Type, Feature>();
            // With no marked types the empty dictionary is published at once, so later lookups
            // return the None feature instead of throwing.
            if (typeList == null || !typeList.Any())
            {
                typeToFeatureMapping = mappings;
                return;
            }
            foreach (var type in typeList)
            {
                var featureType = ConvertToFeatureType(type);
                var isSupported = await platformFeatureService.IsSupported(featureType);
                mappings.Add(type, new Feature(featureType, isSupported));
            }

            // The finished dictionary is swapped in only after every platform query has returned,
            // so a caller never sees a half-filled mapping.
            lock (typeToFeatureMappingLock)
            {
                typeToFeatureMapping = mappings;
            }
        }

        /// <summary>
        /// Returns true when an overlay was shown and the navigation should not proceed, false when
        /// the page may open.
        /// </summary>
        public async Task<bool> ShowFeatureHidingIfRequired(string pageName, INavigationParameters parameters)
        {
            var feature = GetFeatureByName(pageName);

            // Pages without a marked type fall back to None. MaterialOverviewPage opened with an
            // "only_easymix" parameter is treated as the EasyMix feature instead, with support
            // queried live rather than taken from the cache.
            if (feature.FeatureType == FeatureType.None)
            {
                if (pageName.Equals("MaterialOverviewPage"))
                {
                    if (parameters != null && parameters.ContainsKey("only_easymix"))
                    {
                        var isSupported = await platformFeatureService.IsSupported(FeatureType.EasyMix);
                        feature = new Feature(FeatureType.EasyMix, isSupported);
                    }
                }
            }


            _logger.LogDebug("checking feature hiding for page {page} and feature {feature}", pageName, feature.FeatureType);
            // Only an unsupported Bluetooth feature is blocked here; other unsupported features
            // fall through to the login check.
            if (!feature.IsSupported && feature.FeatureType == FeatureType.Bluetooth)
            { 
                _logger.LogDebug("bluetooth feature is not supported!");
                await dialogService.ShowOverlay(new BluetoothNotSupportedDialogViewModel());
                return true;
            }
            if (!feature.IsLoginRequired)
            {
                _logger.LogDebug("feature {feature} does not need login", feature.FeatureType);
                return false;
            }
            _logger.LogDebug("feature {feature} needs login and requesting current session", feature.FeatureType);
            // Either a stored unlock flag or a signed-in user is enough. When a user is present
            // and the flag is still false, the flag is stored, so later checks pass even without a
            // session.
            var unlockProperty = _propertyService.LoadBoolValue(UNLOCKED_KEY);
            var authenticationService = await _authenticationServiceWrapper.GetUserAsync().ConfigureAwait(false);
            if (authenticationService != null || unlockProperty)
            {
                if (!unlockProperty)
                    _propertyService.StoreBoolValue(UNLOCKED_KEY, true);
                _logger.LogDebug("a current session exists. Does not need to show feature hiding dialog");
                return false;
            }
            _logger.LogDebug("showing feature dialog for feature {feature}", feature.FeatureType);
            // The navigation service is resolved from the Prism container at call time rather than
            // injected. The overlay's command navigates to login and closes the overlay
            // afterwards.
            var basicNavigationService = PrismApplicationBase.Current.Container.Resolve<IBasicNavigationService>();
            await dialogService.ShowOverlay(new FeatureHidingDialogViewModel(new OverlayCommand(
                (_) => basicNavigationService.NavigateToLogin()
                , null, OverlayCloseType.CLOSE_AFTER)));
            return true;
        }

        /// <summary>
        /// Matches on Type.Name only, so namespaces are ignored and the first key with that name is
        /// used. Unknown pages yield a supported feature of type None.
        /// </summary>
        private Feature GetFeatureByName(string pageName)
        {
            if (typeToFeatureMapping == null)
            {
                throw new ArgumentException("FeatureService: Can not GetFeatureByName because you have to call Initialize first.");
            }

            var type = typeToFeatureMapping.Keys.FirstOrDefault((i) => i.Name == pageName);

            if (type != null)
            {
                return typeToFeatureMapping[type];
            }
            else
            {
                return new Feature(FeatureType.None, true);
            }
        }

        /// <summary>
        /// A type without the attribute maps to None.
        /// </summary>
        private static FeatureType ConvertToFeatureType(Type type)
        {
            var attribute = type.GetCustomAttribute<FeatureAttribute>();
            return attribute?.FeatureType ?? FeatureType.None;

        }
    }


}
