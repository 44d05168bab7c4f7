/*
 * Hands out UdsConnection objects that share this client's request client, logger, network
 * manager, configuration and transport, and runs a cyclic functional TesterPresent. A
 * System.Timers.Timer built in the constructor fires every TimeoutTp once started. Each tick
 * builds a TesterPresent request broadcast to address 0xFF and sends it through the request client
 * as fire-and-forget. StartTesterPresent and StopTesterPresent toggle that timer, and Dispose
 * releases it; after that, starting throws and stopping does nothing.
 */
using System;
using System.Diagnostics;
using System.Timers;
using Nito.AsyncEx;
using System.Threading.Tasks;
using Zenvabex.API.Logging;
using Zenvabex.API.Uds.RequestInterface.Requests;
using Zenvabex.API.Uds.Transport;
using Zenvabex.SAK;
using Zenvabex.API.Uds;
using Zenvabex.API.Uds.RequestInterface;
using Zenvabex.API.J1939;
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.Uds
{
    public sealed class UdsClientZenvabex : IUdsClient, IDisposable
    {
        private const int BROADCAST_ADDRESS = 0xFF;
        private const string TAG = "UDS-CLIENT";
        private IJ1939NetworkManager j1939NetworkManager;
        private ILogger logger;
        private Timer tpTimer;
        private IUdsClientConfiguration udsClientConfiguration;
        private IUdsRequestBasedClient udsRequestBasedClient;
        private IUdsTransport udsTransport;

        public UdsClientZenvabex(
            IUdsRequestBasedClient udsRequestBasedClient,
            ILogger logger,
            IJ1939NetworkManager j1939NetworkManager,
            IUdsClientConfiguration udsClientConfiguration,
            IUdsTransport udsTransport)
        {
            this.udsRequestBasedClient = udsRequestBasedClient;
            this.logger = logger;
            this.j1939NetworkManager = j1939NetworkManager;
            this.udsClientConfiguration = udsClientConfiguration;
            this.udsTransport = udsTransport;
            // With AutoReset true and Enabled false, nothing is sent until StartTesterPresent.
            // After that a tick comes every TimeoutTp (1 s with the default configuration) until
            // the timer is stopped or disposed.
            this.tpTimer = new Timer(udsClientConfiguration.TimeoutTp.TotalMilliseconds);
            this.tpTimer.AutoReset = true;
            this.tpTimer.Enabled = false;
            this.tpTimer.Elapsed += new ElapsedEventHandler(this.TpTimerElapsed);
        }

        /// <summary>
        /// Each call returns a new UdsConnection and nothing is cached, so every connection shares
        /// this client's dependencies.
        /// </summary>
        public IUdsConnection CreateConnection(SeedAndKey seedAndKeyCalc, UdsConfig udsConfig)
        {
            return new UdsConnection(udsConfig, this.udsRequestBasedClient, this.logger, seedAndKeyCalc, this.j1939NetworkManager, this.udsClientConfiguration, this.udsTransport);
        }

        /// <summary>
        /// Also passes actualSession, which may be null, and explicit P2 timeouts through to the
        /// connection.
        /// </summary>
        public IUdsConnection CreateConnection(SeedAndKey seedAndKeyCalc, UdsConfig udsConfig, UDS_SESSION? actualSession, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended)
        {
            return new UdsConnection(udsConfig, actualSession, this.udsRequestBasedClient, this.logger, seedAndKeyCalc, this.j1939NetworkManager, this.udsClientConfiguration, this.udsTransport, p2Timeout, p2TimeoutExtended);
        }

        public void Dispose()
        {
            if (this.tpTimer != null)
            {
                this.tpTimer.Dispose();
                // StartTesterPresent and StopTesterPresent both check this field for null, which
                // is how a disposed client is detected.
                this.tpTimer = null;
            }
        }

        /// <summary>
        /// Start cyclic TesterPresent sending on J1939 Net btw for requests without response.
        /// </summary>
        public void StartTesterPresent()
        {
            this.logger.Info(TAG, "Start cyclic TP", LoggerType.TRACE);
            if (this.tpTimer != null)
            {
                this.tpTimer.Start();
            }
            else
            {
                throw new Zenvabex.Exceptions.ZenvabexNotInitializedException(Zenvabex.Properties.Resource.ErrorCanClientIsNotInitilized, "ErrorCanClientIsNotInitilized", null);
            }
        }

        /// <summary>
        /// Stop cyclic TesterPresent sending on J1939 Net btw for requests without response.
        /// </summary>
        public void StopTesterPresent()
        {
            if (this.tpTimer != null)
            {
                this.tpTimer.Stop();
            }
        }

        private async Task SvcTesterPresentFunctionalAsync()
        {
            // The source is this node's J1939 address. The destination is the constant 0xFF, not
            // the configured FunctionalDestinationAddress. Priority and the P2 timeout come from
            // the configuration.
            TesterPresent request = new TesterPresent(
                this.j1939NetworkManager.ClientInfo.Address,
                BROADCAST_ADDRESS,
                UDS_PGN.FUNCTIONAL_ADDRESSING,
                this.udsClientConfiguration.Prio,
                this.udsClientConfiguration.P2DefaultTimeout,
                TimeSpan.Zero,
                true
                );

            await this.udsRequestBasedClient.FireAndForgetAsync(request, false).ConfigureAwait(false);
        }

        private void TpTimerElapsed(object sender, ElapsedEventArgs e)
        {
            this.logger.Debug(TAG, "Send cyclic TP", LoggerType.TRACE);
            // The Elapsed handler runs on a thread-pool thread. AsyncContext.Run blocks that
            // thread until the send finishes, so an exception from the send is rethrown here
            // rather than left in an unobserved task.
            AsyncContext.Run(async () =>
            {
			    await SvcTesterPresentFunctionalAsync();
            });
        }
    }
}
