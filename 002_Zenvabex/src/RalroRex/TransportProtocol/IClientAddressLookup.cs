using Zenvabex.API.J1939;

namespace RalroRex.TransportProtocol
{
    /// <summary>
    /// Maps J1939 names to bus addresses and back, so sessions follow a unit whose address changes.
    /// </summary>
    public interface IClientAddressLookup
    {
        /// <summary>
        /// Retrieves the address from the name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        byte AddressForName(J1939Name name);

        /// <summary>
        /// Retrieves the client name for the given address.
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        J1939Name NameForAddress(byte address);
    }
}
