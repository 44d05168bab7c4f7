/*
 * Base for every outgoing ArgusXT message. All subclasses share one identifier, and each read of
 * Data builds a new payload seeded with it, lets the subclass Fill it, and returns the converted
 * bytes.
 */
using System;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Description.ValidityTables;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Models
{
    public abstract class BaseOutgoingMessage : IMessage
    {
        public uint Identifier => 0x1849A0DA;

        public ReadOnlyMemory<byte> Data
        {
            get
            {
                var payload = new MessagePayloadBuilder(Identifier);
                Fill(payload);
                return (byte[])payload;
            }
        }

        protected abstract void Fill(MessagePayloadBuilder payload);

    }
}
