using System;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Models
{
    /// <summary>
    /// One CAN message to the machine: its identifier and its payload.
    /// </summary>
    public interface IMessage
    {
        uint Identifier { get; }

        ReadOnlyMemory<byte> Data { get; }
    }

    /// <summary>
    /// A message that is sent once, through the debug queue of IDebugMessageService.
    /// </summary>
    public interface IDebugMessage : IMessage
    {
    }
}
