/*
 * Supplies the J1939 name and address from which the J1939 class builds its client.
 */
using DalroDex;

namespace Selviria.IoM.AppFramework.BLE.Configuration;

public interface IJ1939ClientConfiguration
{
    public J1939Name Name { get; }
    public byte Address { get; }
}
