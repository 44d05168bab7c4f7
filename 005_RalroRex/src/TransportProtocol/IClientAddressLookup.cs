/*
 * Two-way lookup between a J1939 name and its bus address.
 */
using DalroDex;

namespace RalroRex.TransportProtocol
{
  public interface IClientAddressLookup
  {
    J1939Name NameForAddress(byte address);

    byte AddressForName(J1939Name name);
  }
}
