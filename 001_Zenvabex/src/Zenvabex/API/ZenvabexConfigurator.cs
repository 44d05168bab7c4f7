/*
 * Builds the dependency container that wires the library's CAN, J1939, ISO-TP over J1939 and UDS
 * services, and loads any native CAN driver library those services need. A subclass supplies the
 * container through RegisterIOC, then registers a logger, then calls Install, which registers the
 * core services and, by default, a dummy CAN driver. RegisterCanDriverServices then registers a
 * driver for the chosen type after checking the running operating system and process architecture,
 * and SetCanDriver hands the resolved driver to the driver proxy. Boolean flags shared by these
 * methods enforce that order by throwing when a step is skipped, and Dispose releases the native
 * library handle and the container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Zenvabex.API.Can;
using Zenvabex.API.Ioc;
using Zenvabex.API.J1939;
using Zenvabex.API.Logging;
using Zenvabex.API.ISO15765overJ1939;
using Zenvabex.API.Uds;
using Zenvabex.API.Uds.RequestInterface;
using Zenvabex.API.Uds.Tools.Bridge;
using Zenvabex.API.Uds.Tools.Configurator;
using Zenvabex.API.Uds.Transport;
using Zenvabex.Can;
using Zenvabex.Can.Filters;
using Zenvabex.Can.PeakDriver;
using Zenvabex.Can.SocketCan;
using Zenvabex.DiagnosticAndTest;
using Zenvabex.Exceptions;
using Zenvabex.ISO15765overJ1939;
using RalroRex;
using RalroRex.TransportProtocol;
using Zenvabex.Properties;
using Zenvabex.SAK;
using Zenvabex.Uds;
using Zenvabex.Uds.RequestInterface;
using Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID;
using Zenvabex.Uds.Tools.Bridge;
using Zenvabex.Uds.Tools.Configurator;
using Zenvabex.Uds.Transport;
using Zenvabex.Util;
using Zenvabex.Util.Windows;
using NorraLix.SocketCan.CanComLx;

namespace Zenvabex.API
{
    /// <summary>
    /// Installer and container for the DependencyContainer of Zenvabex -> used to load all the Zenvabex services/neccessary classes via Dependency Injection (DI)
    /// Steps to follow:
    /// 1) installe logger with <see cref="RegisterLogger{TLoggerImpl}"/>
    /// 2) install services with <see cref="Install"/>
    /// 3) install can driver services with <see cref="RegisterCanDriverServices"/>
    /// 4) set can driver with <see cref="RegisterAndSetCanDriver"/> and <see cref="SetCanDriver"/> OR call <see cref="InstallWithOtherCanDriverType{TCanDriver}"/>
    ///
    /// Note: The instance of this class should be unique for the whole system. I.e. always use the same instance of this class in your application (use the singleton pattern)
    /// </summary>
    public abstract class ZenvabexConfigurator : IDisposable
    {
        #region Member Fields

        /// <summary>
        /// Set only as the last step of Install, so it stays false if Install throws partway. Once
        /// true, RegisterIOC refuses to swap containers. While false, RegisterCanDriverServices and
        /// GetLogger throw.
        /// </summary>
        private bool servicesInstalled;

        /// <summary>
        /// Set by RegisterLogger. Install and GetLogger throw until it is true.
        /// </summary>
        private bool loggerInstalled;

        /// <summary>
        /// Set by GetLogger once a logger instance has been resolved, so that a later
        /// RegisterLogger disposes that instance before registering a new logger type.
        /// </summary>
        private bool loggerInitialized;

        /// <summary>
        /// Handle returned by LoadLibrary in CheckCompatibility. Zero means no native library is
        /// held. Dispose frees the handle and resets it to zero.
        /// </summary>
        private IntPtr loadedDriverDll;

        #endregion

        #region Abstract/virtual methods/getters

        /// <summary>
        /// Must run first, because every other method registers or resolves through the container
        /// stored here. Calling it again before Install only changes which container later calls
        /// use.
        /// </summary>
        protected void RegisterIOC(IDependencyContainer dependencyContainer)
        {
            //not allowed to change the container after the services are installed
            if (servicesInstalled)
            {
                throw new ZenvabexException(Resource.ErrorServicesAlreadyInstalled, "ErrorServicesAlreadyInstalled", new List<object>(0));
            }

            DependencyContainer = dependencyContainer;
        }

        /// <summary>
        /// Registers TLoggerImpl as the singleton ILogger and requires RegisterIOC to have run.
        /// </summary>
        protected void RegisterLogger<TLoggerImpl>()
        where TLoggerImpl : class, ILogger
        {
            if (DependencyContainer == null)
            {
                throw new ZenvabexException(Resource.ErrorIocContainerNotConfigured, "ErrorIocContainerNotConfigured", null);
            }

            // If GetLogger already resolved a logger, that instance is disposed first. The cast
            // requires the resolved logger to implement IDisposable, or it throws
            // InvalidCastException.
            if (loggerInitialized)
            {
                ((IDisposable)DependencyContainer.Resolve<ILogger>()).Dispose();
            }

            DependencyContainer.RegisterSingleton<ILogger, TLoggerImpl>();
            loggerInstalled = true;
        }

        /// <summary>
        /// Registers all Zenvabex services in the dependency container. <br />
        ///
        /// The IOC container and the logger need to be registered before this method is called. <br />
        /// </summary>
        public virtual void Install(bool withDummyDriver = true)
        {
            // Enforces the call order: a container from RegisterIOC, then a logger from
            // RegisterLogger. Otherwise a ZenvabexException is thrown with the matching resource
            // message.
            if (DependencyContainer == null)
            {
                throw new ZenvabexException(Resource.ErrorIocContainerNotConfigured, "ErrorIocContainerNotConfigured", null);
            }

            if (!loggerInstalled)
            {
                throw new ZenvabexException(Resource.ErrorLoggerNotConfigured, "ErrorLoggerNotConfigured", null);
            }

            // These factories resolve the ICanClient singleton, so ICanHardware,
            // IInterFrameDelayProvider and ICanClientInternal all yield the same CanClient
            // instance. A cast throws if that instance lacks the target interface.
            DependencyContainer.RegisterFactory<ICanHardware>(ioc => (ICanHardware)ioc.Resolve<ICanClient>());
            DependencyContainer.RegisterSingleton<IFilterConfigurationCollection, FilterConfigurationCollection>();
            DependencyContainer.RegisterFactory<IInterFrameDelayProvider>(ioc => ioc.Resolve<ICanClient>());
            DependencyContainer.RegisterSingleton<ICanClient, CanClient>();
            DependencyContainer.RegisterFactory<ICanClientInternal>(ioc => (ICanClientInternal)ioc.Resolve<ICanClient>());

            DependencyContainer.RegisterSingleton<IJ1939BaseClient, J1939BaseClient>();
            // Same pattern: the J1939BaseClient singleton also serves as IJ1939BasicConfiguration,
            // and the network manager singleton also serves as its internal interface.
            DependencyContainer.RegisterFactory<IJ1939BasicConfiguration>(ioc => (IJ1939BasicConfiguration)ioc.Resolve<IJ1939BaseClient>());
            DependencyContainer.RegisterSingleton<IJ1939NetworkManager, J1939NetworkManager>();
            DependencyContainer.RegisterFactory<IJ1939NetworkManagerInternal>(ioc => (IJ1939NetworkManagerInternal)ioc.Resolve<IJ1939NetworkManager>());

            //IJ1939Client
            DependencyContainer.RegisterSingleton<IClientAddressLookup, J1939BusClientsAddressLookup>();
            DependencyContainer.RegisterSingleton<ITpConnectionFactory, TpConnectionFactory>();
            DependencyContainer.RegisterSingleton<IJ1939Client, J1939TransportProtocolClient>();
            // The J1939TransportProtocolClient singleton is also handed out as
            // IJ1939ClientInternal and IJ1939TpConfiguration.
            DependencyContainer.RegisterFactory<IJ1939ClientInternal>(ioc => (IJ1939ClientInternal)ioc.Resolve<IJ1939Client>());
            DependencyContainer.RegisterFactory<IJ1939TpConfiguration>(ioc => (IJ1939TpConfiguration)ioc.Resolve<IJ1939Client>());

            DependencyContainer.RegisterSingleton<IErrorProvider, ErrorProvider>();

            DependencyContainer.RegisterSingleton<IUdsClient, UdsClientZenvabex>();

            DependencyContainer.RegisterSingleton<IUdsRequestResponseParser, UdsRequestResponseParser>();
            DependencyContainer.RegisterSingleton<IBridgeModeFactory, BridgeModeFactory>();
            DependencyContainer.RegisterSingleton<IUdsConfiguratorFactory, UdsConfiguratorFactory>();
            DependencyContainer.RegisterSingleton<IDataIdentifierParser, DataIdentifierParser>();
            DependencyContainer.RegisterSingleton<IUdsTransportRequestFactory, UdsTransportRequestFactory>();
            DependencyContainer.RegisterSingleton<IIntelhexParserService, IntelhexParserService>();
            DependencyContainer.RegisterSingleton<ITraceService, TraceService>();

            DependencyContainer.RegisterSingleton<IZenvabexConfiguration, ZenvabexConfiguration>();

            DependencyContainer.RegisterSingleton<IIsoTpConfiguration, IsoTpConfiguration>();
            DependencyContainer.RegisterSingleton<IMultiPartMessageFactory, MultiPartMessageFactory>();
            DependencyContainer.RegisterSingleton<IIsoTpOverJ1939, IsoTpOverJ1939>();
            // The IsoTpOverJ1939 singleton is also handed out as its internal interface.
            DependencyContainer.RegisterFactory<IIsoTpOverJ1939Internal>(ioc => (IIsoTpOverJ1939Internal)ioc.Resolve<IIsoTpOverJ1939>());

            DependencyContainer.RegisterSingleton<IUdsTransport, UdsTransport>();

            DependencyContainer.RegisterSingleton<IUdsTransportConfiguration, UdsTransportConfiguration>();
            DependencyContainer.RegisterSingleton<IUdsClientConfiguration, UdsClientConfiguration>();
            DependencyContainer.RegisterSingleton<IJ1939NetworkManagerConfiguration, J1939NetworkManagerConfiguration>();
            DependencyContainer.RegisterSingleton<IUdsRequestBasedClient, UdsRequestBasedClient>();

            DependencyContainer.RegisterSingleton<ISeedAndKeyManager, SeedAndKeyManager>();

            DependencyContainer.RegisterSingleton<IBusClientManager, BusClientManager>();

            DependencyContainer.RegisterSingleton<IExternalEventBufferService, ExternalEventBufferService>();

            // The proxy is registered here but is given a driver only when SetCanDriver runs.
            DependencyContainer.RegisterSingleton<ICanDriverProxy, CanDriverProxy>();

            // Registers DummyCanDriver as ICanDriver. After a plain Install(), this registration
            // already satisfies the IsRegistered check in the Other case of
            // RegisterCanDriverServices.
            if (withDummyDriver)
            {
                DependencyContainer.RegisterSingleton<ICanDriver, DummyCanDriver>();
            }

            servicesInstalled = true;
        }

        /// <summary>
        /// Prints the version of the used Zenvabex DLL
        /// </summary>
        public void PrintZenvabexVersion()
        {
            ILogger logger = DependencyContainer.Resolve<ILogger>();
            // Reads the file version resource of the assembly that contains this class, so the
            // printed product version belongs to the library, not to the calling application.
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(Assembly.GetAssembly(typeof(ZenvabexConfigurator)).Location);
            logger.Info(string.Format(Resource.ZenvabexVersion, info.ProductVersion), LoggerType.Other);
        }

        public virtual void RegisterAndSetCanDriver(CanDriverType driverType)
        {
            // Registration must come before SetCanDriver, which resolves the ICanDriver registered
            // here.
            RegisterCanDriverServices(driverType);
            SetCanDriver();
        }

        public virtual void RegisterCanDriverServices(CanDriverType driverType)
        {
            // Install must have completed first.
            if (!servicesInstalled)
            {
                throw new ZenvabexException(Resource.ErrorServicesNotInstalled, "ErrorServicesNotInstalled", null);
            }

            // A value matched by no case registers nothing and throws nothing.
            switch (driverType)
            {
                case CanDriverType.SocketCanLinux:

                    // Only Linux on one of the four listed architectures passes, and no native
                    // library is loaded for this driver. On any other system the check throws
                    // before anything is registered.
                    CheckCompatibility
                    (
                        new SupportedComputerSystem { OperatingSystem = OSPlatform.Linux, SystemArchitecture = Architecture.Arm },
                        new SupportedComputerSystem { OperatingSystem = OSPlatform.Linux, SystemArchitecture = Architecture.Arm64 },
                        new SupportedComputerSystem { OperatingSystem = OSPlatform.Linux, SystemArchitecture = Architecture.X86 },
                        new SupportedComputerSystem { OperatingSystem = OSPlatform.Linux, SystemArchitecture = Architecture.X64 }
                    );

                    DependencyContainer.RegisterSingleton<ICanDriver, CanDriverLx>();

                    this.DependencyContainer.RegisterSingleton<ISocketCanFactory, SocketCanFactory>();
                    this.DependencyContainer.RegisterSingleton<ILxCanDriverConfiguration, LxCanDriverConfiguration>();
                    // ICanDriverConfiguration resolves to the same LxCanDriverConfiguration
                    // singleton.
                    this.DependencyContainer.RegisterFactory<ICanDriverConfiguration>(ioc => ioc.Resolve<ILxCanDriverConfiguration>());

                    break;

                case CanDriverType.PeakCan:

                    // Selects the 32-bit or 64-bit native library by process architecture and
                    // loads it from under the application base directory before the driver types
                    // are registered. For example, an x86 process on 64-bit Windows matches the
                    // first entry and loads the DLL/32bit library.
                    CheckCompatibility
                    (
                        new SupportedComputerSystem { OperatingSystem = OSPlatform.Windows, SystemArchitecture = Architecture.X86, LibToLoad = Path.Combine("DLL", "32bit", "PCANBasic.dll") },
                        new SupportedComputerSystem { OperatingSystem = OSPlatform.Windows, SystemArchitecture = Architecture.X64, LibToLoad = Path.Combine("DLL", "64bit", "PCANBasic.dll") }
                    );

                    DependencyContainer.RegisterSingleton<ICanDriver, CanDriverPcan>();
                    DependencyContainer.RegisterSingleton<IPcanWrapper, PcanWrapper>();
                    DependencyContainer.RegisterSingleton<IPcanDriverConfiguration, PcanDriverConfiguration>();
                    // ICanDriverConfiguration resolves to the same PcanDriverConfiguration
                    // singleton.
                    DependencyContainer.RegisterFactory<ICanDriverConfiguration>(ioc => ioc.Resolve<IPcanDriverConfiguration>());

                    break;

                case CanDriverType.Other:

                    // The configuration is registered before the check below, so it stays
                    // registered even when the check throws.
                    DependencyContainer.RegisterSingleton<ICanDriverConfiguration, CanDriverConfiguration>();

                    // ICanDriver must already be registered, either by Install's dummy driver or
                    // by the caller.
                    if (!DependencyContainer.IsRegistered<ICanDriver>())
                    {
                        throw new ArgumentException("Please register ICanDriver first.");
                    }

                    break;
            }
        }

        /// <summary>
        /// Passes the currently resolvable ICanDriver to the proxy, so call it only after the
        /// driver registrations are complete.
        /// </summary>
        public virtual void SetCanDriver()
        {
            ICanDriverProxy proxy = DependencyContainer.Resolve<ICanDriverProxy>();
            ICanDriver driver = DependencyContainer.Resolve<ICanDriver>();
            proxy.SetCanDriverToUse(driver);
        }

        /// <summary>
        /// Runs Install without the dummy driver, then registers TCanDriver as ICanDriver together
        /// with the default CanDriverConfiguration. No compatibility check or native library load
        /// happens on this path, and SetCanDriver still has to be called.
        /// </summary>
        public virtual void InstallWithOtherCanDriverType<TCanDriver>()
        where TCanDriver : ICanDriver
        {
            Install(withDummyDriver: false);
            DependencyContainer.RegisterSingleton<ICanDriverConfiguration, CanDriverConfiguration>();
            DependencyContainer.RegisterSingleton(typeof(ICanDriver), typeof(TCanDriver));
        }

        protected virtual void Dispose(bool disposeAll)
        {
            // The handle is reset after FreeLibrary so that a second Dispose call does not free it
            // again.
            if (loadedDriverDll != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(loadedDriverDll);
                this.loadedDriverDll = IntPtr.Zero;
            }

            // Disposes the container set by RegisterIOC, after the native library has been
            // released.
            this.DependencyContainer.Dispose();
        }

        #endregion

        /// <summary>
        /// Assigned only through RegisterIOC and null until then.
        /// </summary>
        public IDependencyContainer DependencyContainer { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the logger used by Zenvabex.
        /// </summary>
        /// <returns> Zenvabex logger </returns>
        /// <exception cref="ZenvabexException"></exception>
        public ILogger GetLogger()
        {
            //logger not installed
            if (!this.loggerInstalled)
            {
                throw new ZenvabexException(Resource.ErrorLoggerNotConfigured, "ErrorLoggerNotConfigured", null);
            }

            //unable to resolve in ioc because other services are not installed
            else if (!this.servicesInstalled)
            {
                throw new ZenvabexException(Resource.ErrorServicesNotInstalled, "ErrorServicesNotInstalled", new List<object>() { "GetLogger" });
            }

            //everything ok: resolve and set internal flag so that the resolved logger can be disposed later.
            loggerInitialized = true;
            return DependencyContainer.Resolve<ILogger>();
        }

        #region Help methods
        /// <summary>
        /// Walks the entries in order and stops at the first one whose OS and architecture match
        /// the running process. If no entry matches, it throws.
        /// </summary>
        private void CheckCompatibility(params SupportedComputerSystem[] computerSystems)
        {
            foreach (SupportedComputerSystem compatibleSystem in computerSystems)
            {
                // Despite its name, this flag is true when the running OS matches the entry. The
                // next flag is true when the process architecture matches, and both must hold for
                // the entry to be chosen.
                bool osNotSupported = RuntimeInformation.IsOSPlatform(compatibleSystem.OperatingSystem);
                // Compares the process architecture, not the OS architecture, so a 32-bit process
                // on a 64-bit OS matches an X86 entry.
                bool archNotSupported = compatibleSystem.SystemArchitecture == RuntimeInformation.ProcessArchitecture;

                //check if os and architecture are supported. if yes: load lib if needed and return.
                if (osNotSupported && archNotSupported)
                {
                    if (!string.IsNullOrEmpty(compatibleSystem.LibToLoad))
                    {
                        // Entries without a library, such as the Linux ones, skip loading and
                        // return at once.
                        string libToLoad = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, compatibleSystem.LibToLoad);

                        // The handle is stored in loadedDriverDll for Dispose. A zero handle means
                        // loading failed and becomes a Win32Exception naming the full path.
                        loadedDriverDll = NativeMethods.LoadLibrary(libToLoad);
                        if (loadedDriverDll == IntPtr.Zero)
                        {
                            throw new Win32Exception("Cannot load DLL: " + libToLoad);
                        }
                    }

                    return;
                }
            }

            //What to do if computer is not supported
            string message = string.Format(
                Resource.ErrorOsNotSupportedByDriver,
                RuntimeInformation.OSDescription + " " + RuntimeInformation.OSArchitecture.ToString(),
                string.Join(", ", computerSystems));

            // The message and the argument list both carry the OS description with the OS
            // architecture, plus the supported entries joined by commas, each rendered by its
            // ToString.
            throw new ZenvabexSystemNotSupportedException(message, "ErrorOsNotSupportedByDriver", new List<object>() { RuntimeInformation.OSDescription + " " + RuntimeInformation.OSArchitecture.ToString(), string.Join(", ", computerSystems) });
        }
        #endregion
    }
}
