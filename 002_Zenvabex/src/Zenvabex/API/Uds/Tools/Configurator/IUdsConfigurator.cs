/*
 * Describes a UDS configurator that connects at a J1939 address, then reads or writes
 * configuration parameters against a destination configuration and cleans up. ConnectAsync reports
 * whether the connection was established or the tester address was already claimed by another ECU.
 */
using System.Collections.Generic;
using Zenvabex.API.Uds.DID;
using System.Threading.Tasks;

namespace Zenvabex.API.Uds.Tools.Configurator
{
    public enum UdsConnectionResult
    {
        CONNECTION_ESTABLISHED,
        TESTER_ADDRESS_CLAIMED_BY_ANOTHER_ECU
    }

    public interface IUdsConfigurator
    {
        UdsConfiguratorType UdsConfiguratorType { get; }

        Task CleanUpAsync();

        /// <summary>
        /// The vendor string and the J1939 priority have defaults. The priority default is 6.
        /// noAcAddresses is passed as a list of addresses next to the configurator's own address.
        /// </summary>
        Task<UdsConnectionResult> ConnectAsync(byte configJ1939Address, List<byte> noAcAddresses,
            string vendor = "Selviria",
            byte configJ1939Prio = 6
            );

        List<UdsEcu> GetUdsEcus();
        /// <summary>
        /// throwExceptionByError defaults to false. Both reading and writing return one result list
        /// for the whole parameter list.
        /// </summary>
        Task<List<ReadWriteParameterResult>> ReadParametersAsync(List<ConfigurationParameter> parameters, UdsConfig destinationConfig, bool throwExceptionByError = false);

        void SetSeedAndKeyCalculation(string vendor);

        Task<List<ReadWriteParameterResult>> WriteParametersAsync(List<ConfigurationParameter> parameters, UdsConfig destinationConfig, bool throwExceptionByError = false);
    }
}
