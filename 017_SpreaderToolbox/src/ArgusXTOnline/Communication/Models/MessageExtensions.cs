/*
 * Wraps an IMessage as a J1939Message. It keeps the identifier and copies the Data bytes into a
 * new array.
 */
using RalroRex;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Models
{
    public static class MessageExtensions
    {
        public static J1939Message ToJ1939Message(this IMessage message)
        {
            return new J1939Message()
            {
                Data = message.Data.ToArray(),
                Identifier = message.Identifier
            };
        }
    }
}
