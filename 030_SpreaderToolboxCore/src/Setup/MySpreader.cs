namespace SpreaderToolbox.Core.Setup
{
    using Microsoft.Extensions.Logging;
    using Selviria.IoM.AppFramework.Core;
    using Selviria.IoM.AppFramework.Core.IoC;

    /// <summary>
    /// The start of the app's setup chain:
    /// <c>MySpreader.Setup(platform, loggerFactory).Build(container).WithSpreaderToolbox(…)…Apply()</c>.
    /// </summary>
    public sealed class MySpreader
    {
        private readonly IPlatform platform;
        private readonly ILoggerFactory loggerFactory;

        private MySpreader(IPlatform platform, ILoggerFactory loggerFactory)
        {
            this.platform = platform;
            this.loggerFactory = loggerFactory;
        }

        public static MySpreader Setup(IPlatform platform, ILoggerFactory loggerFactory) => new MySpreader(platform, loggerFactory);

        /// <summary>
        /// Every later setup registers into the given container; the platform, the logger factory
        /// and the framework's basic services are registered in it here.
        /// </summary>
        public MySpreaderSetup Build(IDependencyContainer container) =>
            new MySpreaderSetup(Framework.Setup(platform, loggerFactory).WithDependencyContainer(container, Framework.Options.UseExternalContainer), container);
    }
}
