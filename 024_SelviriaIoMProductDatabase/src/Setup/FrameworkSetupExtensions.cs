/*
 * Adds the product database to a FrameworkSetup in one of three roles: a server using the built-in
 * DefaultServer, a server with a caller-supplied info provider, or a client with a caller-supplied
 * info provider and message handler. Each extension method null-checks the setup, wraps it in
 * ProductDatabaseFrameworkSetup and calls the matching Setup method. That method first runs
 * SetupBase, which adds the configuration section, the protocol, connection and status services,
 * and the CAN filter. It then registers the role's info provider and message router.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Zenvabex.API.J1939;
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.AppFramework.Core.Timers;
using Selviria.IoM.AppFramework.CAN.Setup;
using Selviria.IoM.ProductDatabase.Configuration;
using Selviria.IoM.ProductDatabase.Participants;
using Selviria.IoM.ProductDatabase.Protocol;
using Selviria.IoM.ProductDatabase.Protocol.CAN;
using Selviria.IoM.ProductDatabase.Protocol.Routing;

namespace Selviria.IoM.ProductDatabase.Setup
{
    [ExcludeFromCodeCoverage]
    public static class FrameworkSetupExtensions
    {
        /// <summary>
        /// A null setup throws ArgumentNullException before anything is wrapped or registered.
        /// </summary>
        public static ProductDatabaseFrameworkSetup WithProductDatabase(this FrameworkSetup setup, ServerType serverType)
        {
            if (setup is null)
            {
                throw new ArgumentNullException(nameof(setup));
            }

            return new ProductDatabaseFrameworkSetup(setup)
                .SetupServer(serverType);
        }

        public static ProductDatabaseFrameworkSetup WithProductDatabase(this FrameworkSetup setup, IInfoProvider<IServerInfo> infoProvider)
        {
            if (setup is null)
            {
                throw new ArgumentNullException(nameof(setup));
            }

            return new ProductDatabaseFrameworkSetup(setup)
                .SetupServer(infoProvider);
        }

        internal static ProductDatabaseFrameworkSetup WithProductDatabase(this FrameworkSetup setup, IInfoProvider<IClientInfo> infoProvider, IMessageHandler requestHandler)
        {
            if (setup is null)
            {
                throw new ArgumentNullException(nameof(setup));
            }

            return new ProductDatabaseFrameworkSetup(setup)
                .SetupClient(infoProvider, requestHandler);
        }
    }

    [ExcludeFromCodeCoverage]
    public class ProductDatabaseFrameworkSetup : FrameworkSetup
    {
        internal ProductDatabaseFrameworkSetup(FrameworkSetup setup)
            : base(setup)
        {
        }

        /// <summary>
        /// T selects the participant info type that StatusSenderService is built for: IServerInfo
        /// for either server setup, IClientInfo for the client.
        /// </summary>
        private void SetupBase<T>()
            where T : class, IParticipantInfo
        {
            // This is the section ProductDatabaseService reads for the product implementation
            // type.
            Configuration.AddSection<IProductDatabaseConfigurationSection>(new ProductDatabaseConfigurationSection());

            RegisterSingleton<IStatusSenderService, StatusSenderService<T>>();
            RegisterSingleton<IParticipantInfoService, ParticipantInfoService>();
            RegisterSingleton<IProtocolMessageConverter, ProtocolMessageConverter>();
            RegisterSingleton<J1939MessageConverter, J1939MessageConverter>();
            RegisterSingleton<IExpectedMessageCollection<J1939Message>, ExpectedMessageCollection<J1939Message>>();
            RegisterSingleton<IConnection, CanConnection>();
            RegisterSingleton<IProductDatabaseService, ProductDatabaseService>();

            // Adds the fixed filter from ProductDatabaseFilterConfiguration to the CAN setup.
            _ = this.WithCANFilter(new ProductDatabaseFilterConfiguration());
        }

        internal ProductDatabaseFrameworkSetup SetupServer(ServerType serverType)
        {
            SetupBase<IServerInfo>();

            // The factory captures serverType from the argument and resolves the server's other
            // dependencies from the container.
            RegisterFactory(p => new DefaultServer(serverType, p.Resolve<IParticipantInfoService>(), p.Resolve<ITimeSource>()));
            // Resolving the info provider goes through the DefaultServer registration, so
            // consumers of IInfoProvider<IServerInfo> receive a DefaultServer.
            RegisterFactory<IInfoProvider<IServerInfo>>(p => p.Resolve<DefaultServer>());
            RegisterSingleton<IMessageRouter, ServerMessageRouter>();

            return this;
        }

        internal ProductDatabaseFrameworkSetup SetupServer(IInfoProvider<IServerInfo> infoProvider)
        {
            SetupBase<IServerInfo>();

            // The caller's instance is registered as given.
            RegisterSingleton(infoProvider);
            RegisterSingleton<IMessageRouter, ServerMessageRouter>();

            return this;
        }

        internal ProductDatabaseFrameworkSetup SetupClient(IInfoProvider<IClientInfo> infoProvider, IMessageHandler messageHandler)
        {
            SetupBase<IClientInfo>();

            RegisterSingleton(infoProvider);
            // A factory is used because messageHandler is a captured argument rather than a
            // container registration.
            RegisterFactory<IMessageRouter>(sp => new ClientMessageRouter(sp.Resolve<IParticipantInfoService>(), messageHandler));

            return this;
        }
    }
}
