/*
 * Transport messages parse received bytes and convert themselves to a J1939 frame.
 */
using System.Collections.Generic;

namespace RalroRex.TransportProtocol.Messages
{
  public interface ITypedMessage
  {
    void Read(IReadOnlyList<byte> data);

    J1939Message ToJ1939Message();
  }
}
