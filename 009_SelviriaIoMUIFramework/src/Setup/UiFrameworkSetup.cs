using System;
using System.Collections.Generic;
using System.Reflection;
using Selviria.IoM.AppFramework.Core.Setup;

namespace Selviria.IoM.UIFramework.Setup
{
    public sealed class UiFrameworkConfig
    {
        /// <summary>
        /// The assemblies searched for views marked with a ViewProvider attribute.
        /// </summary>
        public IList<Assembly> LookupAssemblies { get; set; } = new List<Assembly>();
    }

    public static class UiFrameworkSetupExtensions
    {
        public static FrameworkSetup WithUiFramework(this FrameworkSetup setup, Action<UiFrameworkConfig> configure = null)
        {
            if (setup == null)
                throw new ArgumentNullException(nameof(setup));

            var config = new UiFrameworkConfig();
            // Without configure, the defaults stand and LookupAssemblies is empty.
            configure?.Invoke(config);
            // Registered after configure has run, so the singleton holds what configure set.
            setup.RegisterSingleton(config);
            return setup;
        }
    }
}
