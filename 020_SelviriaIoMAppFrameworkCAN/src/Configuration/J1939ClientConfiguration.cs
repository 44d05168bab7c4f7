/*
 * Holds the J1939 client identity, a required name and the address it starts with, fixed into one
 * `ClientInfo` at construction.
 */
using Zenvabex.API.J1939;
using System;

namespace Selviria.IoM.AppFramework.CAN.Configuration
{
  public sealed class J1939ClientConfiguration : IJ1939ClientConfiguration
  {
    public J1939ClientConfiguration(J1939Name name, byte initialAddress)
    {
      if (name == null)
        throw new ArgumentNullException(nameof(name));

      this.ClientInfo = new J1939ClientInfo
      {
        Name = name,
        Address = initialAddress
      };
    }

    public J1939ClientInfo ClientInfo { get; }
  }
}
