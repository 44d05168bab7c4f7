using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Description.ValidityTables;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Models
{
    /// <summary>
    /// Debug message with the id of the spread setting of the active diary.
    /// </summary>
    public class SpreadSettingIDMessage : BaseOutgoingMessage, IDebugMessage
    {
        public uint SpreadSettingID { get; }

        public SpreadSettingIDMessage(uint spreadSettingID) : base()
        {
            SpreadSettingID = spreadSettingID;
        }

        protected override void Fill(MessagePayloadBuilder payload)
        {
            payload
                .AppendValueOrFallback(SpreadSettingID, SpreaderDescriptor.SpreadSettingID, FallbackValue.UsedIfNoValuePresent);
        }
    }
}
