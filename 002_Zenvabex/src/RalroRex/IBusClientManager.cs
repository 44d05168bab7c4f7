using Zenvabex.API.J1939;
using System.Collections.Generic;

namespace RalroRex
{
    /// <summary>
    /// Tracks this client's own address and name, plus the units seen on the bus during address
    /// claiming.
    /// </summary>
    public interface IBusClientManager
    {
        /// <summary>
        /// The address this client has.
        /// </summary>
        byte Address { get; }

        /// <summary>
        /// True if the address of this client was changed (during AddressClaim process).
        /// </summary>
        bool IsAddressChanged { get; }

        /// <summary>
        /// The J1939 name this client claims its address with.
        /// </summary>
        J1939Name Name { get; }

        /// <summary>
        /// The address this client had while starting. Differs and may identify of a changed address if AddressClaim is send.
        /// </summary>
        byte OldAddress { get; }

        /// <summary>
        /// Records a unit's name and source address as seen on the bus.
        /// </summary>
        void AddEcu(J1939Name srcName, byte source);

        /// <summary>
        /// Changes the actual client address if any ClientInfos object has got the tag 'IsAddressChanged'.
        /// Also used if a bus change occured (through bus topology check or bus topology change).
        /// </summary>
        void CheckAndSetClientAddress();

        /// <summary>
        /// True if the bus has got errors (multiple clients with same name and error level, no controller application).
        /// Has side effect of setting the errors as nodes in the topologyGraph.
        /// </summary>
        /// <returns></returns>
        bool CheckBusTopoErrors();

        /// <summary>
        /// Clears the bus topology graph.
        /// </summary>
        void ClearBusTopology();

        /// <summary>
        /// Gets the buslient list.
        /// </summary>
        List<J1939ClientInfo> GetBusClientList();

        /// <summary>
        /// Stores the current address as the old address so a later change can be detected by
        /// comparing the two.
        /// </summary>
        void RememberActualAddressAsOldAddress();

        /// <summary>
        /// Sets ClientInfo object given. Used at startup of ConnectionManager to set the starting configuration.
        /// </summary>
        /// <param name="initialAddress"></param>
        /// <param name="name"></param>
        void SetClientInfo(byte initialAddress, J1939Name name);

        /// <summary>
        /// Saves a copy of the actual client address as an old address and takes the initial address as actual.
        /// </summary>
        void SetInitialAddress();
    }
}
