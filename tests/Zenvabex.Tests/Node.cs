using System.Reflection;
using Zenvabex.API;
using Zenvabex.API.Ioc;
using Zenvabex.API.Logging;
using Zenvabex.Can;
using Zenvabex.Can.PeakDriver;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zenvabex.Tests;

/// <summary>
/// One Zenvabex stack on a PCAN channel of the in-memory bus, set up as an application would.
/// </summary>
public sealed class Node : ZenvabexConfigurator
{
    /// <summary>
    /// Interlocked.Increment returns the new value, so the first node gets channel 0x52 and each
    /// later one the next number. The counter is static, so channels are not reused within a run.
    /// </summary>
    private static int nextChannel = 0x51;

    /// <summary>SocketCAN is opened as the library chooses it; without a type, PCAN on the in-memory bus.</summary>
    public Node(CanDriverType? driverType = null)
    {
        // The container has to be set before anything else, because every later step registers
        // into it.
        RegisterIOC(new Container());
        RegisterLogger<QuietLogger>();
        if (driverType != null)
        {
            Install();
            RegisterAndSetCanDriver(driverType.Value);
            return;
        }

        InstallWithOtherCanDriverType<CanDriverPcan>();
        // The wrapper and channel are registered before SetCanDriver and Init, which may build the
        // driver. Singletons are built on first resolve and then kept, so a later registration
        // would not reach an already built driver.
        DependencyContainer.RegisterSingleton<IPcanWrapper, PcanWrapper>();
        DependencyContainer.RegisterSingleton<IPcanDriverConfiguration>(new PcanDriverConfiguration { Channel = "0x" + Interlocked.Increment(ref nextChannel).ToString("X") });
        SetCanDriver();
        Get<Zenvabex.API.Can.ICanHardware>().Init();
    }

    /// <summary>
    /// A type that was never registered is built fresh on each call through its widest constructor.
    /// </summary>
    public T Get<T>() where T : class => DependencyContainer.Resolve<T>();

    /// <summary>
    /// This logger discards everything. Start reports success so the stack carries on as if logging
    /// ran.
    /// </summary>
    private sealed class QuietLogger : ILogger
    {
        public void Dispose() { }
        public void Debug(string tag, string msg, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Debug(string tag, string msg, Exception ex, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Debug(string msg, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Debug(string msg, Exception ex, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Error(string tag, string msg, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Error(string tag, string msg, Exception ex, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Error(string msg, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Error(string msg, Exception ex, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Fatal(string tag, string msg, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Fatal(string tag, string msg, Exception ex, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Fatal(string msg, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Fatal(string msg, Exception ex, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Info(string tag, string msg, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Info(string tag, string msg, Exception ex, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Info(string msg, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Info(string msg, Exception ex, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Warn(string tag, string msg, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Warn(string tag, string msg, Exception ex, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Warn(string msg, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void Warn(string msg, Exception ex, LoggerType t = LoggerType.DEFAULT_LOGGING) { }
        public void SetMinimumNormalLogLevel(Severity severity) { }
        public bool Start(string logFilePath, Severity severity) => true;
        public bool Start(Severity severity) => true;
        public void Stop() { }
        public string GetTargetFilename(LoggerType t) => null;
        public string LogFileDirectoryPath { get; set; }
        public string LogFileName { get; set; }
    }

    /// <summary>Singletons built through their widest constructor; factories run on each resolve.</summary>
    private sealed class Container : IDependencyContainer
    {
        private readonly Dictionary<Type, Func<object>> registrations = new();
        private readonly List<IDisposable> created = new();

        /// <summary>
        /// Registering a type again replaces the earlier registration.
        /// </summary>
        public void RegisterFactory<TI>(Func<IDependencyContainer, TI> factory) where TI : class => registrations[typeof(TI)] = () => factory(this);
        public void RegisterMultiInstance(Type i, Type impl) => registrations[i] = () => Create(impl);
        public void RegisterMultiInstance<TI, TImpl>() where TI : class where TImpl : class, TI => RegisterMultiInstance(typeof(TI), typeof(TImpl));
        /// <summary>
        /// Dependencies are resolved inside Create, so they are added to the created list before
        /// the object that needs them.
        /// </summary>
        public void RegisterSingleton(Type i, Type impl) { var lazy = new Lazy<object>(() => { var o = Create(impl); if (o is IDisposable d) created.Add(d); return o; }); registrations[i] = () => lazy.Value; }
        public void RegisterSingleton<TI, TImpl>() where TI : class where TImpl : class, TI => RegisterSingleton(typeof(TI), typeof(TImpl));
        /// <summary>
        /// Instances passed in are never disposed by the container; only singletons it built are.
        /// </summary>
        public void RegisterSingleton(Type i, object implementation) => registrations[i] = () => implementation;
        public void RegisterSingleton<TI>(TI implementation) where TI : class => RegisterSingleton(typeof(TI), implementation);
        public bool IsRegistered<TI>() where TI : class => registrations.ContainsKey(typeof(TI));
        public void RegisterType<T>() where T : class => RegisterMultiInstance(typeof(T), typeof(T));
        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));
        /// <summary>
        /// The name is ignored, so every name gives the same registration.
        /// </summary>
        public T Resolve<T>(string name) where T : class => Resolve<T>();
        /// <summary>
        /// Disposal runs in reverse creation order, so dependents are disposed before their
        /// dependencies.
        /// </summary>
        public void Dispose() => created.AsEnumerable().Reverse().ToList().ForEach(d => d.Dispose());

        private object Resolve(Type type) => registrations.TryGetValue(type, out var get) ? get() : Create(type);

        private object Create(Type type)
        {
            // An interface or abstract type with no registration has no constructor, and First
            // then throws InvalidOperationException.
            var ctor = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).OrderByDescending(c => c.GetParameters().Length).First();
            return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}
