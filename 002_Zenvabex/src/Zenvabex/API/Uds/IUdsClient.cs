/*
 * Disposable UDS client that creates connections and starts or stops tester present.
 */
using System;
using Zenvabex.API.J1939;
using Zenvabex.Isobus;
using Zenvabex.SAK;

namespace Zenvabex.API.Uds
{
    public interface IUdsClient : IDisposable
    {
        IUdsConnection CreateConnection(SeedAndKey seedAndKeyCalc, UdsConfig udsConfig);

        /// <summary>
        /// Also takes a known session, which may be null, and both P2 timeouts.
        /// </summary>
        IUdsConnection CreateConnection(SeedAndKey seedAndKeyCalc, UdsConfig udsConfig, UDS_SESSION? actualSession, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended);

		void StartTesterPresent();

		void StopTesterPresent();
    }
}
